using UnityEngine;

public class BikeFollower : MonoBehaviour
{
	Vector3 delta;
	
	public Transform toFollow;
	public Transform toMove;
	public Transform toRotate;

	// Use this for initialization
	void Start ()
	{
		// The offset is taken once at Start, so later changes to it are not followed.
		delta = toMove.position-toFollow.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
		toMove.position = toFollow.position+delta;
		// Only the rotation is copied, as a local rotation, onto a separate transform.
		toRotate.localRotation = toFollow.localRotation;
	}
}
