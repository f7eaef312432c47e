/*
 * Transition that fires only when a condition accepts the machine's target, the machine and the
 * typed source state. With no condition it is always confirmed.
 */
using System;

public class Transit<T,TT> : TransitBase<TT> where T : State<TT> where TT : class {
	
	public delegate bool ConditionDelegate( TT target, StateMachine<TT> machine, T state );
	
	protected T m_src_state;
	protected ConditionDelegate m_condition;
	
	public Transit( StateMachine<TT> machine, T src, State<TT> dst, ConditionDelegate condition, Action<TT> action )
	{
		m_machine		= machine;
		m_src_state		= src;
		m_destination	= dst;
		m_condition		= condition;
		m_action		= action;
	}
	
	public override bool Confirmed { get {
			
			if( m_condition == null )
				return true;
		
			return m_condition( m_machine.m_target, m_machine, m_src_state );
		}
	}
}
