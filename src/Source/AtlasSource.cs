/*
 * Asset holding a list of textures, a maximum width choice, and mipmap and clamping flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class AtlasSource : ScriptableObject
{
	public enum EMaxWidth
	{
		_512,
		_1024,
		_2048,
		_4096,
	}
	
	public EMaxWidth m_maxWidth = EMaxWidth._2048;
	public bool m_GenerateMipmap;
	public bool m_Clamped = true;
	
	public List<Texture2D> m_textures;
}
