/*
 * Setting Bias writes the new mip-map bias to every listed texture and applies it, only when the
 * value changes.
 */
using UnityEngine;

public class AtlasOptim : MonoBehaviour
{	
	public Texture2D[]	m_textures;
	private float		bias;
	
	public float Bias {
		get { return bias; }
		set {
			if (bias != value) {
				bias = value;
				foreach (Texture2D tex in m_textures) {
					tex.mipMapBias = bias;
					tex.Apply();
				}
			}
		}
	}
	
}
