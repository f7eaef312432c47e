/*
 * Holds named sprite sheets set in the inspector and returns the first one whose name matches,
 * refreshing its cached duration and cell sizes first; a miss logs an error and returns null.
 */
using UnityEngine;

public class SpriteLibrary : MonoBehaviour 
{	
	[SerializeField]
	public SimpleSprite.SpriteSheet[] m_SpriteSheets = new SimpleSprite.SpriteSheet[0];
    
    public SimpleSprite.SpriteSheet GetSpriteSheet( string name )
	{
		foreach(var spriteSheet in m_SpriteSheets)
		{
			if(spriteSheet.Name.Equals( name ))
			{
				spriteSheet.UpdateCache();			
				return spriteSheet;
			}
		}
		
		Debug.LogError( string.Format( "in gameobject {0}, spritesheet {1} is not here.", gameObject.name, name ) );
		return null;
	}
}
