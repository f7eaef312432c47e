using UnityEngine;

public class MySphere {
	
	public Vector3 pos;
	public float radius;
	public GameObject owner;
	public GP_coin coin; // composant de la source de la collisoin
	
	public Transform parent_transform, my_transform;
	
	public MySphere( GameObject g, float r ) {
		
		// The position is copied once here and does not follow later moves of g.
		pos = g.transform.position;
		owner = g;
		radius = r;
		// This is null when g and its children have no GP_coin.
		coin = g.GetComponentInChildren<GP_coin>();
	}
}
