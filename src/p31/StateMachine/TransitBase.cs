/*
 * Base transition that switches its machine to a fixed destination and runs its action on the way.
 * cb_event lets an outside event trigger it when it is confirmed.
 */
using System;

public class TransitBase<TT> where TT : class {
	
	public StateMachine<TT> m_machine;
	
	protected State<TT> m_destination;
	protected Action<TT> m_action;
	
	protected TransitBase() {}
	
	public virtual bool Confirmed { get { return true; } }
	
	public void cb_event() {
		
		if( Confirmed )
			go();
	}
	
	public void go() {
		
		m_machine.go( m_destination, m_action );
	}
}
