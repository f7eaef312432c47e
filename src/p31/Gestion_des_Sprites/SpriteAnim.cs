/*
 * Tints a sprite's material over its animation by interpolating between colour keyframes, using
 * the sprite's ratio of elapsed time to duration. The keyframes must be in ascending time, with at
 * least two of them.
 */
using UnityEngine;

[System.Serializable()]
public class ColorKeyFrame {
	public float time;
	public Color color;
}

public class SpriteAnim : MonoBehaviour {

	public ColorKeyFrame[] m_colors;
	
	private Sprite m_spr;
	private Material m_mat;	
	
	private int id;
	private ColorKeyFrame a, b;
		
	void Start () {
		
		m_spr = GetComponent<Sprite>();
		m_mat = m_spr.m_MatRef;
		
		reset_color();
		
		m_mat.color = color( 0 );
	}
	
	void reset_color() {
		
		id = 0;
		a = m_colors[0];
		b = m_colors[1];
	}
	
	/// <summary>
	/// Walks forward through the keys recursively and caches the current pair in a and b. Past the
	/// last pair it holds the last colour, and a time before the current pair resets to the first
	/// pair.
	/// </summary>
	Color color( float t ) {
		
		if( t >= a.time && t < b.time ) {
						
			float interpol_factor = Mathf.InverseLerp( a.time, b.time, t );
			return Color.Lerp( a.color, b.color, interpol_factor );
		}
		else if( t >= b.time ) {
			
			if( id == m_colors.Length-2 )
				return b.color;
			
			id ++;
			
			a = m_colors[id  ];
			b = m_colors[id+1];
			
			return color( t );			
		}
		
		reset_color();
		if( t < a.time )
			return a.color;
		
		return color(t);
	}
	
	void Update (){
		
		m_mat.color = color( m_spr.AnimRatio );
	}
}
