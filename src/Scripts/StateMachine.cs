/*
 * Generic finite state machine over a target object. States are registered by name with Add,
 * transitions are then attached between named states, and update runs the current state before
 * letting it check its transitions. Every change of state goes through go, which exits the old
 * state, runs the optional transit action on the target, then enters the new state and updates it
 * at once. States must be added before any Transition or go by name refers to them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StateMachine<TT> where TT : class {

	internal TT m_target;
	protected State<TT> m_state;
	
	private Dictionary<string,State<TT>> m_states = new Dictionary<string,State<TT>>();
	
	public StateMachine( TT ut ) {
		
		m_target = ut;
	}
	
	public void update() {
		
		if( m_state != null ) {
			
			m_state.update();
			m_state.check_transition();
		}
	}
	
	public void go( string name ) {
		
		go( name, null );
	}
	
	public void go( string destination_state, Action<TT> transit ) {
		
		// An unknown name throws KeyNotFoundException from the dictionary lookup.
		go( m_states[destination_state], transit );
	}
	
	public void go( State<TT> destination ) {
		
		go( destination, null );
	}
	
	public void go( State<TT> destination, Action<TT> transit )
	{	
		if( m_state != null )
			m_state.exit();
		
		if( transit != null )
			transit( m_target );
		
		m_state = destination;
		
		if( m_state != null)
		{
			m_state.enter();
			m_state.update();
		}		
	}
	
	public void Add( string name, State<TT> state ) {
		
		state.m_name = name;
		state.m_machine = this;
		// Dictionary.Add throws ArgumentException on a duplicate name.
		m_states.Add( name, state );
	}
	
	public void Transition<T>( string s_from, string s_to, Transit<T,TT>.ConditionDelegate condition, Action<TT> action ) where T : State<TT>
	{
		if( !m_states.ContainsKey( s_from ) ) {
			
			Debug.LogError( String.Format( "Etat source {0} inconnu", s_from ) );
			return;
		}
		
		if( !m_states.ContainsKey( s_to ) ) {
			
			Debug.LogError( String.Format( "Etat destination {0} inconnu", s_to ) );
			return;
		}
		
		// The cast throws InvalidCastException if the registered source state is not of type T.
		T cur = (T)m_states[ s_from ];
		State<TT> dest = m_states[ s_to ];
		Transit<T,TT> tr = new Transit<T,TT>( this, cur, dest, condition, action );
		
		cur.Add( tr );
	}
	
	public void Transition( string s_from, string s_to, Transit<State<TT>,TT>.ConditionDelegate condition, Action<TT> action )
	{
		this.Transition<State<TT>>( s_from, s_to, condition, action );
	}
	
	public S get_state<S>( string name ) where S : State<TT> {
		
		return (S)m_states[name];
	}
	
}
