/*
 * Replaces the combined bike-and-rider hierarchy with two ragdolls during a fall.
 * prepare_les_chutes must run first: it maps each node of both to the node with the matching path
 * in solobike or soloperso, and each ragdoll rigidbody to the nearest rigidbody at or above its
 * source. enter changes gravity, copies pose and scaled velocities, hides both and shows the
 * ragdolls. When either BodyReporter reports asleep, gravity is restored, f_anim_finished is set
 * and the machine updates. revival swaps the objects back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class StateFalling : State<BikeMove>
{
	//- UPDATE --------------------
	
	public volatile bool f_anim_finished = false;

	//- INIT ----------------------

	public AnimationState anim;	
	Transform soloperso;
	Transform solobike;
	Transform both;
	Dictionary<Transform,Transform> m_bonemapping = new Dictionary<Transform, Transform>();
	Dictionary<Rigidbody,Rigidbody> m_bodymapping = new Dictionary<Rigidbody, Rigidbody>();
	static Action<Transform> dj;
	static Action<Transform> dk;
	Vector3 gravitymem = Vector3.zero;
	
	/// <summary>
	/// Full path from the scene root, for example "Root/Bike/Wheel".
	/// </summary>
	string nodepath(Transform t)
	{
		string s = t.name;
		while(t.parent!=null)
		{
			t = t.parent;
			s = t.name + "/" + s;
		}
		return s;
	}
	/// <summary>
	/// Depth-first walk that calls action on node before its children.
	/// </summary>
	void parse(Transform node, Action<Transform> action)
	{
		action(node);
		foreach(Transform t in node)
			parse(t, action);
	}
	/// <summary>
	/// For each src node, replaces prefix_before in its path and looks the result up under dst.
	/// Example: with prefix "Root/", "Root/Wheel" maps to dst.Find("Wheel"), and "Root" itself maps
	/// to dst. Nodes with no match are skipped.
	/// </summary>
	void built_links(Transform src, Transform dst, Dictionary<Transform,Transform> link, string prefix_before, string prefix_after)
	{
		parse(src, obj=>
		{
			string k = nodepath(obj);
			if(k+"/"==prefix_before)
			{
				if(!link.ContainsKey(obj))
					link.Add(obj, dst);
				return;
			}
			string k2 = k.Replace(prefix_before, prefix_after);
			
			Transform dstobj = dst.Find(k2);
			if(dstobj!=null)
				link.Add(obj, dstobj);
		});

	}
	void build_all_links()
	{
		m_bonemapping.Clear();
		string prefix_bike_before = nodepath(both)+ "/";
		// The rider's subtree inside both lies under Help_Bike_Main/Bip001, so that part is
		// stripped to resolve paths from soloperso's root.
		string prefix_guy_before = nodepath(both)+ "/Help_Bike_Main/Bip001/";
		
		built_links(both, solobike, m_bonemapping, prefix_bike_before, String.Empty);
		built_links(both, soloperso, m_bonemapping, prefix_guy_before, String.Empty);
		built_rigid_links();
	}
	Dictionary<Transform,Transform> dual(Dictionary<Transform,Transform> org)
	{
		Dictionary<Transform,Transform> res = new Dictionary<Transform, Transform>();
		foreach(var x in org)
			res.Add(x.Value, x.Key);
		return res;
	}
	/// <summary>
	/// Looks up the source node in both, then climbs to the first node, itself included, that has a
	/// rigidbody; returns null if there is none.
	/// </summary>
	Rigidbody find_rigid_image(Rigidbody rigidsrc, Dictionary<Transform,Transform> dual)
	{
		if(!dual.ContainsKey(rigidsrc.transform))
		{
			Debug.LogError("noeud absent : "+rigidsrc.name);
			return null;
		}
		
		Transform n = dual[rigidsrc.transform];
		while(n!=null && n.rigidbody==null)
			n=n.parent;
		if(n!=null && n.rigidbody!=null)
			return n.rigidbody;
		return null;
		
	}
	/// <summary>
	/// Every rigidbody in both ragdolls gets an entry, which may be null when no source body was
	/// found.
	/// </summary>
	void built_rigid_links()
	{
		Dictionary<Transform,Transform> dico = dual(m_bonemapping);
		m_bodymapping.Clear();
		
		parse(solobike, obj=>
		{
			if(obj.rigidbody!=null)
			{
				Rigidbody k = find_rigid_image(obj.rigidbody, dico);
				m_bodymapping.Add(obj.rigidbody, k);
			}
		});

		parse(soloperso, obj=>
		{
			if(obj.rigidbody!=null)
			{
				Rigidbody k = find_rigid_image(obj.rigidbody, dico);
				m_bodymapping.Add(obj.rigidbody, k);
			}
		});

	}
	/// <summary>
	/// Copies each mapped world pose onto the ragdoll. Each ragdoll body then gets 1.5k times the
	/// source body's velocity at its own position, which includes spin, and 3k times the source's
	/// angular velocity.
	/// </summary>
	void snapshot(float k)
	{
		foreach(KeyValuePair<Transform,Transform> x in m_bonemapping)
		{
			x.Value.position = x.Key.position;
			x.Value.rotation = x.Key.rotation;
		}
		float krig = 1.5f*k;
		float krot = 3.0f*k;
		foreach(KeyValuePair<Rigidbody,Rigidbody> x in m_bodymapping)
		{
			Rigidbody image = x.Value;
			Rigidbody body = x.Key;
			body.velocity = krig*image.GetPointVelocity(body.position);
			body.angularVelocity = krot*image.angularVelocity;
		}
	}

	/// <summary>
	/// New dictionaries drop any earlier mapping; the ragdolls stay inactive until the fall starts.
	/// </summary>
	public void prepare_les_chutes(Transform fallingbike, Transform fallingguy)
	{
		//clean
		m_bonemapping = new Dictionary<Transform, Transform>();
		m_bodymapping = new Dictionary<Rigidbody, Rigidbody>();

		//setup
		both = m_machine.m_target.transform;
		soloperso = fallingguy;
		solobike = fallingbike;

		build_all_links();

		solobike.gameObject.SetActive(false);
		soloperso.gameObject.SetActive(false);
		parse(solobike, obj=>
		{
			if(obj.rigidbody!=null)
			{
				obj.rigidbody.sleepVelocity = 0.2f;
				obj.rigidbody.sleepAngularVelocity = 0.05f;
			}
		});
		
		parse(soloperso, obj=>
		{
			if(obj.rigidbody!=null)
			{
				Rigidbody b = obj.rigidbody;
				b.sleepVelocity = 0.2f;
				b.sleepAngularVelocity = 0.05f;
				b.angularDrag = 0.5f;
				b.drag = 0.5f;
			}
		});
		
	}
	void enclenche_chute()
	{
		gravitymem = Physics.gravity;
		// Physics.gravity is global; the old value is kept and restored in HandleOnAsleep.
		Physics.gravity = -15f * Vector3.up;
		solobike.GetComponent<BodyReporter>().OnAsleep += HandleOnAsleep;
		soloperso.GetComponent<BodyReporter>().OnAsleep += HandleOnAsleep;

		float speed = both.rigidbody.velocity.magnitude;
		float kspeed = 1.0f;
		// Caps transferred speed: at 26 kspeed is 0.5, so linear velocity is scaled by 0.75,
		// giving about 19.5.
		if(speed>13f)
			kspeed = 13f/speed;
		// Runs while both is still active so the copied poses and velocities are current.
		snapshot(kspeed);
		//main
		both.gameObject.SetActive(false);
		solobike.gameObject.SetActive(true);
		soloperso.gameObject.SetActive(true);

	}
	void HandleOnAsleep(Rigidbody body)
	{
		f_anim_finished = true;	 //sync with the animation
		Physics.gravity = gravitymem;
		// The first reporter to fall asleep ends the fall; both handlers are removed so the other
		// cannot fire it again.
		solobike.GetComponent<BodyReporter>().OnAsleep -= HandleOnAsleep;
		soloperso.GetComponent<BodyReporter>().OnAsleep -= HandleOnAsleep;
		m_machine.update();
	}
	public void revival()
	{
		solobike.gameObject.SetActive(false);
		soloperso.gameObject.SetActive(false);
		both.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Clears stunt tallies, starts the fall, hides the trail by zeroing its material alpha and
	/// plays the collision sound.
	/// </summary>
	public override void enter()
	{
		m_machine.m_target.stunt_coins = 0;
		m_machine.m_target.played_stunts.Clear();

		f_anim_finished = false;
		enclenche_chute();
		Sprite fx_trail = GameObject.Find("FX trail").GetComponentInChildren<Sprite>();
		Color col = fx_trail.m_MatRef.color;
		col.a = 0f;
		fx_trail.m_MatRef.color = col;
		m_machine.m_target.sound.play_pos(m_machine.m_target.sound.m_collisionAndSlide);

	}
	public override void exit() 
	{

	}
}
