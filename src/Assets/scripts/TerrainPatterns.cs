using UnityEngine;

using System;

public class TerrainPatterns : MonoBehaviour {

	const float bloc_size = 12f;
	
	private GameObject[] patterns;
	private GameObject[] todisplay;

	private float current_pos;

	public GameObject m_trackCollider;
	
	private Transform m_targetBike;
	private Transform m_camera_transform;
	private CameraTracking m_camera_tracking;
	
	private bool f_debug;
	
	void Start () {
			
		int c = transform.childCount;
		patterns 	= new GameObject[c];
		todisplay	= new GameObject[c];
		
		// Prepare les décors statiques, et ce qu'il faudra prendre en compte
		// plus tard à chaque mise à jours.
		for (int i = 0; i < c; ++i) {
			
			patterns[i] = transform.GetChild(i).gameObject;
			todisplay[i] = null;
		}
		
		// Items sont identifi és par une coordonnnée de portion de terrain, pour
		// illusioner la génération continue. Ici on s'assure l'ordre des items.
		Array.Sort( patterns, (x,y)=>{ 
			
			// Sorted by ascending x, so patterns[i] is the i-th block from the left, and
			// update_blocks reuses them cyclically by that index.
			float delta = x.transform.position.x - y.transform.position.x;
			if( delta > 0f ) return 1;
			if( delta < 0f ) return -1;
			return 0;
		});
		
		GameObject g = GameObject.Find( "Game Camera" );
		m_camera_transform = g.transform;
		
		m_camera_tracking = g.GetComponent<CameraTracking>();
		m_camera_tracking.Moved += update_blocks;
	}
		
	void FixedUpdate () {
		
		if( m_trackCollider == null ) {
			
			Debug.LogError( "le collider de terrain est inconnu" );
			return;
		}
		
		float p = m_camera_tracking.target.position.x;
		// Integer division truncates toward zero: p = 30 gives a = 30/12 - 1 = 1, so the collider
		// sits at x = 12, one block behind the target. For negative p it rounds up, not down.
		int  a = (int)p / (int)bloc_size - 1;
		
		Vector3 v = m_trackCollider.transform.position;
		float y = a * bloc_size;
		if( v.x != y ) {
			
			v.x = a * bloc_size;
			m_trackCollider.transform.position = v;
		}
	}
	
	void update_blocks() {
		
		// This runs from the camera's Moved event, not from this object's own update, so it has to
		// check activity itself.
		if( !gameObject.activeInHierarchy ) return;
			
		float p = m_camera_transform.position.x;
		int col = (int)p / (int)bloc_size;
			
		int c = patterns.Length;
		for( int j =0; j < c ; j++) {
				
			// The window starts two blocks left of the camera's block. With col = 5 and c = 4,
			// blocks 3 to 6 go to x = 36, 48, 60, 72.
			int a = col - 2 + j;
			// C# % keeps the sign of the dividend, so a = -1 with c = 4 gives -1, which is then
			// corrected to 3.
			int alpha = a % c;
				
			if( alpha < 0 )
				alpha += c;
				
			float y = a * bloc_size;
			
			todisplay[j] = patterns[alpha];

			Vector3 v = todisplay[j].transform.position;
			if( y != v.x ) {
				
				v.x = y;
				todisplay[j].transform.position = v;
			}
		}
	}
	
}
