/*
 * Keeps a projector at its starting offset from a target and turns it around Y to the target's
 * heading minus 90 degrees. It enables the projector only while the target is active in the
 * hierarchy.
 */
using UnityEngine;

public class ShadowFollows : MonoBehaviour {
	
	public Transform toFollow;
	
	Vector3 delta;
	Projector projector;
	Transform node;
	
	void Start () {
		
		delta = transform.position - toFollow.position;
		projector = GetComponent<Projector>();
		node = transform;
	}
	
	void LateUpdate () {
		
		node.position = toFollow.position + delta;
		
		Vector3 euler = node.rotation.eulerAngles;
		euler.y = Mathf.Repeat( toFollow.rotation.eulerAngles.y-90f, 360 );
		node.rotation = Quaternion.Euler( euler );
		
		if( toFollow.gameObject.activeInHierarchy != projector.enabled )
			projector.enabled = toFollow.gameObject.activeInHierarchy;
	}
}
