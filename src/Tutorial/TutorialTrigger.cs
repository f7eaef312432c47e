/*
 * Marks a tutorial zone of a given kind whose horizontal extent comes from its renderer's world
 * bounds.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour {
	
	public enum Trigger {
		
		rail_up = 0,
		rail_down,
		
		jump,

		groundshake,
		airshake,
		
		rotate,
		boost,
		
		finish,

		faster,
		slower,
	}
	
	public Trigger m_what;
	
	public float Debut { get {
			
			return renderer.bounds.min.x;
		}
	}
	
	public float Fin { get {
			
			return renderer.bounds.max.x;
		}
	}
}
