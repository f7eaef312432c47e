/*
 * Scene-wide registry that animates sprites: each Sprite registers itself on Start, and the
 * manager calls UpdateSprite on every registered sprite each frame, in edit mode too. The most
 * recently awoken manager becomes Instance. Registering enables the sprite's renderer, and removal
 * disables it.
 */
using UnityEngine;

using System.Collections.Generic;

[ExecuteInEditMode]
public class SpriteManager : MonoBehaviour {
	[SerializeField]
	internal float m_AnimationSpeed = 0f;
	[SerializeField]
	internal float m_SizeMultiplier = 1f;
	
	internal Camera m_Camera = null;
	internal List<Sprite> m_Sprites = new List<Sprite>();	
	
	static Weak<SpriteManager> s_Instance;	
	public static SpriteManager Instance { get { return s_Instance; } }	
	
	public float AnimationSpeed { get { return m_AnimationSpeed; } set { m_AnimationSpeed = value; } }
		
	void Awake( )
	{ 
		s_Instance = this;		
	} 
	
	void Start()
	{
		m_Camera = GameObject.Find( "Game Camera" ).GetComponent<Camera>();
	}
	
	public void AddSprite( Sprite sprite )
	{	
		if( !m_Sprites.Contains( sprite ) )
		{
			m_Sprites.Add( sprite );
			sprite.renderer.enabled = true;
		}
	}
	
	public void removeSprite( Sprite sprite ) 
	{
		m_Sprites.Remove( sprite );
		if( sprite != null )
			sprite.renderer.enabled = false;
	}
		
	void Update()
	{		      
		// Destroyed sprites compare equal to null under Unity's overloaded equality, so they are
		// collected and removed after the loop rather than while the list is being iterated.
		List<Sprite> todestroy = null;
				
		// On demande a chaque sprits de s'actualiser
		foreach(var sprite in m_Sprites)
		{
			if( sprite != null ) 
			{
				sprite.UpdateSprite();
			}
			else
			{		
				if( todestroy == null )
					todestroy = new List<Sprite>();
				
				todestroy.Add( sprite );
				Debug.LogError( "Another deleted sprite" );
			}
		}
		
		if( todestroy != null )
			foreach( Sprite s in todestroy )
				removeSprite( s );
	}
}
