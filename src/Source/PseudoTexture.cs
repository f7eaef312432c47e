/*
 * Asset pairing a color texture, an optional alpha texture and a UV rectangle. The two lookups
 * scan every loaded PseudoTexture and return the first whose key or object name matches, or null.
 */
using UnityEngine;

public class PseudoTexture : ScriptableObject
{
	public string		key;
	public Texture2D	rgb;
	public Texture2D 	alpha;
	public Rect			uvRect;
	public int			width;
	public int			height;
	
	static public PseudoTexture FindByAssetPath(string key)
	{
		Object[] list = Resources.FindObjectsOfTypeAll(typeof(PseudoTexture));
		foreach (Object ob in list)
		{
			PseudoTexture element = ob as PseudoTexture;
			if (element.key == key) {
				return element;
			}
		}
		
		return null;
	}

	static public PseudoTexture FindByName(string searchname)
	{
		Object[] list = Resources.FindObjectsOfTypeAll(typeof(PseudoTexture));
		foreach (Object ob in list)
		{
			PseudoTexture element = ob as PseudoTexture;
			if (element.name == searchname) {
				return element;
			}
		}
		
		return null;
	}

}
