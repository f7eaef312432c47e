/*
 * Keeps this object at the x offset from target measured in Start, moving only x in LateUpdate and
 * then raising Moved.
 */
using UnityEngine;
using System;

public class CameraTracking : MonoBehaviour
{
    public Transform target;
    private Transform me;
    private float   decalage;

    public event Action Moved;

    // Use this for initialization
    void Start ()
    {
		me = transform;
        decalage = me.position.x - target.position.x;
    }
	
    // Update is called once per frame
    public void LateUpdate ()
    {
        // LateUpdate is public; if it runs before Start, me is still null and initialization
        // happens first.
        if(me == null)
            Start();
		
		Vector3 pos = me.position;
        pos.x = target.position.x + decalage;
		me.position = pos;
		
        if(Moved != null)
            Moved();
    }
}
