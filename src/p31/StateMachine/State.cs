/*
 * Base state holding its name, its machine and its outgoing transitions; subclasses override
 * enter, update and exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class State<TT> where TT : class {
	
	public string m_name;
	public StateMachine<TT> m_machine;
	public List<TransitBase<TT>> m_transit;
	
	protected State() {
		
		m_transit = new List<TransitBase<TT>>();
	}
	
	internal void Add( TransitBase<TT> tr ) {
		
		m_transit.Add( tr );
	}
	
	/// <summary>
	/// Transitions are tested in the order they were added, and only the first confirmed one fires,
	/// because go switches the machine's state.
	/// </summary>
	internal void check_transition() {
		
		int count = m_transit.Count;
		
		for( int i=0; i<count; i++ ) {
			
			TransitBase<TT> transition = m_transit[i];
			if( transition.Confirmed ) {

				transition.go();
				return;
			}
		}
	}
	
	// Pour spécialiser
	public virtual void enter() {}
	public virtual void update() {}
	public virtual void exit() {}
}
