/*
 * Scrolls a strip of repeating background blocks. Start sorts this object's children by x and
 * subscribes to the camera's Moved event. On each move the strip shifts by part of the camera's
 * travel, and when the camera reaches a new block the children are placed again in rotation,
 * blocSize apart.
 */
using UnityEngine;

public class ParallaxPatterns : MonoBehaviour {
	public  float 					blocSize = 12f;
	public	float 					scrollingRate = 1f;
	public	int 					blocksBeforeCamera = 2;

	GameObject[] 					patterns;
	GameObject[] 					todisplay;

	float 							initial_pos;
	float							initial_campos;

	Camera 							gamecamera;

	/// <summary>
	/// Sentinel unlike any normal block index, so the first camera move normally lays the children
	/// out.
	/// </summary>
	int 							mem_idref = -1000;

	void 							Start () {
		gamecamera = GameObject.Find("Game Camera").GetComponent<Camera>();
		initial_campos = gamecamera.transform.position.x;
		initial_pos = transform.position.x;

		int child_count = transform.childCount;
		patterns = new GameObject[child_count];
		todisplay = new GameObject[child_count];
		for (int i = 0; i < child_count; ++i) {
			patterns[i] = transform.GetChild(i).gameObject;
			todisplay[i] = null;
		}
		System.Array.Sort(patterns, delegate(GameObject x, GameObject y) {
			float dif = x.transform.position.x - y.transform.position.x;
			return dif > 0 ? 1 : dif < 0 ? -1 : 0;
		});
		gamecamera.GetComponent<CameraTracking>().Moved += OnCameraMoved;
	}
	protected void OnCameraMoved () {
		float campos = gamecamera.transform.position.x;
		float dif = campos - initial_campos;
		// With scrollingRate 0.5 and blocSize 12, a camera move of 60 gives scroll 30, spacing 30
		// and idref 2; the strip moves by scroll, so the camera gains spacing on it.
		float scroll = dif * (1f - scrollingRate);
		float spacing = dif - scroll;
		int idref = (int)(spacing / blocSize);

		if (idref != mem_idref) {
			mem_idref = idref;
			int n = patterns.Length;
			for (int i = 0; i < n; ++i) {
				int j = idref - blocksBeforeCamera + i;
				// C# % keeps the sign of j, so j = -1 with n = 4 gives -1, which is corrected to
				// 3.
				int k = j % n;
				if (k < 0) k += n;
				float off = j * blocSize;
				todisplay[i] = patterns[k];
				Transform tr = todisplay[i].transform;
				Vector3 tmp = tr.localPosition;
				if (tmp.x != off) {
					tmp.x = off;
					tr.localPosition = tmp;
				}
			}
		}

		Vector3 chp = transform.position;
		float chpx = initial_pos + scroll;
		if (chp.x != chpx) {
			chp.x = chpx;
			transform.position = chp;
		}
	}
}
