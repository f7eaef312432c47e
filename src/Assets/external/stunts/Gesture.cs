/*
 * Turns mouse-button drags into classified gestures. While the button is held, Update samples the
 * pointer whenever it has moved more than 8 pixels. On release with more than 3 samples, it sums
 * turn sines for rotation, takes the angle from first to last sample for direction, classifies the
 * gesture and queues it. The queue keeps the newest few items; callers check Filled before Pop.
 * One instance is kept through s_instance: Instance finds or creates it, and Awake destroys the
 * GameObject of any other instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum GestureType { unknown, slide_up, slide_down, slide_left, slide_right, roll_left, roll_right }
/// <summary>
/// start is the first sample in screen pixels, rotation the summed turn in degrees, and direction
/// the angle in degrees from -180 to 180.
/// </summary>
public struct GestureItem
{
	public Vector2 start;
	public float rotation;
	public float direction;
	public GestureType gesture;
}

public class Gesture : MonoBehaviour
{
	Gesture()
	{
		if(!s_instance)
			s_instance = this;
	}
	static Weak<Gesture> s_instance;
	List<Vector2> memory = new List<Vector2>();
	Queue<GestureItem> queue = new Queue<GestureItem>();
	Vector2 lastpos = Vector2.zero;

	/* this is a temporary pass of accessor because the main object script is never created when we use the gesture class whithin the ground editor  */
	public static Gesture Instance
	{
		// Looks for an existing Gesture in the scene first and creates a GameObject with one only
		// if none is found.
		get
		{
			if(!s_instance)
			    s_instance = FindObjectOfType(typeof(Gesture)) as Gesture;
			if(!s_instance)
			{
				GameObject obj = new GameObject("Gesture");
				s_instance = obj.AddComponent<Gesture>();
			}
			return s_instance;
		}
	}
	void Awake()
	{
		if(!s_instance)
			s_instance = this;
		
		if(s_instance!=this)
			GameObject.Destroy(this.gameObject);
	}
	void Start()
	{
		memory.Clear();
		queue.Clear();
	}
	void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			memory.Clear();
			lastpos = Input.mousePosition;
		}
		if(Input.GetMouseButton(0))
		{
			Vector2 newpos = Input.mousePosition;
			// The 8-pixel step filters jitter so segment directions are meaningful; a click
			// without movement adds no sample.
			if(Vector2.Distance(lastpos, newpos)>8f)
			{
				lastpos=newpos;
				memory.Add(newpos);
			}
		}
		if(Input.GetMouseButtonUp(0))
		{
			int count = memory.Count;
			if(count>3)
			{
				GestureItem g;
				g = new GestureItem();

				//rotation
				float overalsin = 0f;
				for(int i=0;i<count-2;i++)
				{
					Vector2 d0 = (memory[i+1]-memory[i]).normalized;
					Vector2 d1 = (memory[i+2]-memory[i+1]).normalized;
					// The 2D cross product of unit vectors is the sine of the turn, positive
					// counterclockwise. A quarter circle in 10 equal steps gives about 10 *
					// sin(9°) = 1.56 rad, about 90°.
					overalsin += d0.x*d1.y-d0.y*d1.x;
				}

				//direction
				Vector2 direction = memory[count-1]-memory[0];

				//bind
				g.start = memory[0];
				g.rotation = overalsin*Mathf.Rad2Deg;
				g.direction = Mathf.Atan2(direction.y, direction.x)*Mathf.Rad2Deg;

				//guess gesture
				g.gesture = GestureType.unknown;

				// Rolls take priority over slides; screen y points up, so a clockwise drag of more
				// than 30° gives a negative value and roll_left.
				if(g.rotation <-30)
					g.gesture = GestureType.roll_left;
				if(g.rotation >30)
					g.gesture = GestureType.roll_right;
				
				if(g.gesture == GestureType.unknown)
				{
					// Sectors of 90°: exactly 45 is slide_right, 135 slide_up, -135 slide_down,
					// and 180 slide_left.
					if(g.direction <= 45 && g.direction >= -45)
						g.gesture = GestureType.slide_right;
					if(g.direction <= 135 && g.direction > 45)
						g.gesture = GestureType.slide_up;
					if(g.direction >= -135 && g.direction < -45)
						g.gesture = GestureType.slide_down;
					if(g.direction > 135 || g.direction < -135)
						g.gesture = GestureType.slide_left;
				}
				queue.Enqueue(g);
				dump(g);
			}
		}
		// Runs every frame, dropping the oldest item once more than 5 are queued.
		if(queue.Count>5)
			queue.Dequeue();
	}
	void dump(GestureItem g)
	{
		Debug.Log(string.Format("from={0} rot={1} dir={2} type={3}",
		                        g.start,
		                        g.rotation,
		                        g.direction,
		                        g.gesture.ToString() ) );
	}

	public void Clear()
	{
		queue.Clear();
		memory.Clear();
		// Sets lastpos to the current pointer so the next distance check starts from there.
		lastpos = Input.mousePosition;
	}
	
	/// <summary>
	/// Queue.Dequeue throws when empty, so check Filled first.
	/// </summary>
	public GestureItem Pop()
	{
		return queue.Dequeue();
	}
	
	public bool Filled
	{
		get { return queue.Count>0;}
	}

}
