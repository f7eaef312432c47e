/*
 * Counts collisions currently touching this object; it is grounded while at least one contact
 * remains.
 */
using UnityEngine;

public class WheelGround : MonoBehaviour {

	private int collisioncount = 0;
	
	public bool f_ground { get { return collisioncount > 0; } }
	
	void OnCollisionEnter() { collisioncount ++; }
	void OnCollisionExit()	{ collisioncount --; }

	void Update(){}
}
