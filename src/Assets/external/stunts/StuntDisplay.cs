/*
 * Serializable entry pairing a stunt key with its label and color.
 */
using UnityEngine;

[System.Serializable]
public class StuntDisplay
{
	public string m_keyName;
	public string m_displayName;
	public Color m_color;
}
