/*
 * Detects coins caught by the rider on each physics step. FixedUpdate reads three rig bones, turns
 * the triangle they form into three MyPlane edges and counts registered coins that lie within
 * their radius of all three planes, inside a thin depth slab. Caught coins are hidden, removed and
 * reported after being scaled by the bike's coin factor. When the magnet is on, nearby coins are
 * given this object and a target to follow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlaneTrigger : MonoBehaviour {
	MyPlane[] planes;
	Transform accroche_coins;

	Transform[] building_places;

	/// <summary>
	/// Registered coins keyed by their GameObject; an entry leaves through remove or when its coin
	/// is caught.
	/// </summary>
	Dictionary<GameObject, MySphere> spheres = new Dictionary<GameObject, MySphere>();
	
	List<MySphere> collided = new List<MySphere>();

	Vector3[] plane_pos = new Vector3[3];
	
	BikeMove bike;

	Transform gcam;

	/// <summary>
	/// Depth-first search that checks root before its children and returns the first transform
	/// named searchname, or null when none matches.
	/// </summary>
	Transform node(Transform root, string searchname) {
		if (root.name == searchname)
			return root;
		foreach (Transform sub in root) {
			Transform tr = node(sub, searchname);
			if (tr != null) return tr;
		}
		return null;
	}

	void Start() {
		gcam = GameObject.Find("Game Camera").transform;
	
		building_places = new Transform[3];

		building_places[0] = node(transform, "BikeWipe_WheelAV");
		building_places[1] = node(transform, "Bip001 HeadNub");
		building_places[2] = node(transform, "BikeWipe_WheelAR");

		bike = GetComponent<BikeMove>();
		accroche_coins = transform.Find("Help_Bike_Main/Bip001");

		load_spheres();
		// The magnet state comes from the account marker once at start; after that only the public
		// field changes it.
		m_MagnetActive = Game.Instance.m_account.test_marker("coins magnet");
	}

	void load_spheres() {
		spheres.Clear();
	}

	public void add(GameObject[] objects) {
		foreach (GameObject sphere in objects) {
			// Inactive objects are skipped; a key that is already present logs an error and pauses
			// the editor, so Dictionary.Add never throws here.
			if (!sphere.activeInHierarchy) {
				continue;
			}
			if (spheres.ContainsKey(sphere)) {
				Debug.LogError("!!!! gros soucis !!!!");
				Debug.Break();
			}
			else {
				spheres.Add(sphere, new MySphere(sphere, 0.2f));
			}
		}
	}
	public void remove(GameObject[] objects) {
		foreach (GameObject sphere in objects) {
			spheres.Remove(sphere);
		}
	}

	void FixedUpdate() {
		// Bone positions are read again on each step, so the triangle follows the animation.
		plane_pos[0] = building_places[0].position;
		plane_pos[1] = building_places[1].position;
		plane_pos[2] = building_places[2].position;
        
        define(plane_pos);
		
		update_positions();
		// The count is multiplied by coin_factor and truncated, so three coins with a factor of
		// 1.5 give 4.
		int caught = (int)(bike.coin_factor * check_spheres());
		bike.grabbed_coins += (uint)caught;
		if (caught > 0) {
			if (bike.sound != null) {
				bike.sound.play_pos(bike.sound.m_gold);
			}
			Game.Instance.cb_achievement_touch_coin(caught);
			Game.Instance.cb_mission_collect(caught);
		}
		check_magnet();
		debug_infos();
	}
	void debug_infos() {
	}

	public void update_positions () {
		// Only coins already taken by the magnet have their stored position refreshed; other coins
		// keep the pos held in their MySphere.
		foreach (KeyValuePair<GameObject, MySphere> item in spheres) {
			if (item.Value.coin.Visible && item.Value.coin.m_planes != null)
				item.Value.pos = item.Value.coin.m_transform.position;
		}
	}
	public void update_positions (IEnumerable<MySphere> collection) {
		foreach (MySphere sphere in collection) {
			if (sphere.coin.Visible)
				sphere.pos = sphere.coin.m_transform.position;
		}
	}
	
	// return collision count
	uint check_spheres () {
		uint ret = 0;
		collided.Clear();
		compute(spheres, ref collided);
		
		// Entries are removed here, after compute has finished enumerating the dictionary, because
		// removing them inside that foreach would throw.
		foreach (MySphere item in collided) {
			spheres.Remove(item.owner);
			ret += 1;
			item.coin.Visible = false;
		}
		return ret;
	}
	
	// magnet
	[Range(0, 50)]
	public float m_MagnetForce = 1;
	[Range(0, 10)]
	public float m_MagnetDrag = 1;
	[Range(1, 50)]
	public float		m_MagnetRadius = 10;

	public bool			m_MagnetActive;

	void check_magnet () {
		if (m_MagnetActive) {
			Vector3 pos = transform.position;
			foreach (MySphere item in spheres.Values) {
				if (!item.coin.Visible)
					continue;
				if (item.coin.m_planes != null)
					continue;
				float dist = Vector3.Distance(pos, item.pos);
				// A coin is attracted once it comes within its radius plus m_MagnetRadius; setting
				// m_planes also keeps it out of later passes.
				if (dist < item.radius + m_MagnetRadius) {
					item.coin.m_planes = this;
					item.coin.m_target = accroche_coins;
					item.coin.m_rigidbody = rigidbody;
				}
			}
		}
	}

	void define (Vector3[] pts) {
		int n = pts.Length;

		if (planes == null || n != planes.Length) {
			planes = new MyPlane[n];
			for (int i = 0; i < planes.Length; ++i) {
				planes[i] = new MyPlane();
			}
		}

		for (int i = 0; i < n; ++i) {
			// Edges wrap around, so with three points the planes join 0-1, 1-2 and 2-0.
			int j = i+1;
			if (j == n)
				j = 0;
			planes[i].set(pts[i], pts[j], gcam);
		}
	}
	
	void compute (Dictionary<GameObject, MySphere> spheres, ref List<MySphere> collisions) {
		// Half-depth is 0.3, so only coins within 0.3 of this object's z are tested.
		float height = 0.3f*0.5f + 0.15f;
	
		float minz = transform.position.z - height;
		float maxz = transform.position.z + height;
	
		foreach (MySphere item in spheres.Values) {
			if (item.coin.Visible == false) continue;
			if (item.pos.z > maxz || item.pos.z < minz)
				continue;
			
			bool is3collide = true;
		
			for (int i = 0; i < 3; ++i) {
				float dist = planes[i].dist(item.pos);
				if (dist > item.radius) {
					is3collide = false;
					break;
				}
			}
			if (is3collide) {
				collisions.Add(item);
				continue;
			}
		}
	}
}
