/*
 * Builds a plane through two points and the camera's forward direction, and gives signed distances
 * from it.
 */
using UnityEngine;

public class MyPlane {
	
	public Vector3 point;
	public Vector3 normale;
	
	public MyPlane(){}
	
	public void set( Vector3 a, Vector3 b, Transform camera ) {
		
		Vector3 c = camera.forward;
		
		point = a;
		normale = Vector3.Cross( b-a, c );
		normale.Normalize();
	}
	
	public float dist( Vector3 a ) {
		
		return Vector3.Dot( normale, a - point );
	}
}
