/*
 * Animates a textured quad by sliding its material's texture window across a grid of frames
 * described by a sprite sheet. A shared SpriteManager drives it: Start registers the sprite, and
 * the manager calls UpdateSprite each frame, which advances a time offset by the per-sprite and
 * manager speeds, maps it to a frame index and, on a change, moves the texture window and raises
 * frame events. Assigning a sheet resets the time, resizes and repositions the quad from the sheet
 * and rewrites the material's textures and scale. In play mode it works on a per-renderer material
 * instance, which it destroys along with the component.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class Sprite : MonoBehaviour 
{		
	public float m_AnimationSpeed = 1;	
	
	internal Material m_MatRef;
	
	private SpriteManager m_ManagerRef;	
	private SimpleSprite.SpriteSheet m_SpriteSheet;
	private MeshRenderer m_Mesh;
	/// <summary>
	/// UV offset of the current frame's cell, taken from its bottom-left corner.
	/// </summary>
	private Vector2 m_FrameOffset = Vector2.zero;
	/// <summary>
	/// UV size of one cell, 1/columns by 1/rows.
	/// </summary>
	private Vector2 m_FrameScale = Vector2.one;
	/// <summary>
	/// Last frame shown by UpdateSprite, used to detect changes; neither the SpriteSheet setter nor
	/// the CurrentFrame setter updates it.
	/// </summary>
	private int m_FrameIndex;	
	/// <summary>
	/// Elapsed animation time in seconds, already scaled by Speed; the sheet maps it to a frame
	/// index.
	/// </summary>
	internal float m_TimeOffset;
	
	private bool f_onscreen = true;
	
	public bool IsOnScreen { get { return f_onscreen; } }
	public float Speed { get { return m_AnimationSpeed * m_ManagerRef.m_AnimationSpeed; } }
	
	public delegate void FrameChangeDelegate( Sprite sender, int frameIndex );
	public event FrameChangeDelegate OnFrameChange;
	public delegate void LastFrameDelegate( Sprite sender );
	public event LastFrameDelegate OnLastFrame;	
	
	public SimpleSprite.SpriteSheet SpriteSheet 
	{
		get { return m_SpriteSheet; }
		set {
			m_SpriteSheet = value;
						
			if( m_SpriteSheet != null )
			{
				m_TimeOffset = 0;				
				// Example: a 4 by 2 grid gives a cell size of 0.25 by 0.5 in UV space.
				m_FrameScale.x = 1f / m_SpriteSheet.NumCols;
				m_FrameScale.y = 1f / m_SpriteSheet.NumRows;
							transform.localScale = new Vector3( m_SpriteSheet.ScaleX, m_SpriteSheet.ScaleY, 1f );
							
				Vector3 pos = transform.localPosition;
				pos.x = m_SpriteSheet.OffsetX;
				pos.y = m_SpriteSheet.OffsetY;
				transform.localPosition = pos;									
				
				int frameIndex = m_SpriteSheet.GetFrameIndex( m_TimeOffset );				
				m_SpriteSheet.Offset( frameIndex, ref m_FrameOffset );
				UpdateMaterial();
			}			
		}
	}
		
	public float OffsetX
	{
		get { return transform.localPosition.x; }
		set {
			Vector3 pos = transform.localPosition;
			pos.x = value;
			transform.localPosition = pos;
		}
	}
	
	public float OffsetY
	{
		get { return transform.localPosition.y; }
		set {
			Vector3 pos = transform.localPosition;
			pos.y = value;
			transform.localPosition = pos;			
		}
	}
	
	public float ScaleX
	{
		get { return transform.localScale.x; }
		set { 
			Vector3 scale = transform.localScale;
			scale.x = value;
			transform.localScale = scale;
		}
	}
	
	public float ScaleY
	{
		get { return transform.localScale.y; }
		set { 
			Vector3 scale = transform.localScale;
			scale.y = value;
			transform.localScale = scale;
		}		
	}
	
	public int CurrentFrame
	{
		get
		{
			if(m_SpriteSheet != null)
			{
				return m_SpriteSheet.GetFrameIndex( m_TimeOffset );
			}
			return 0;
		}
		set
		{
			if(m_SpriteSheet == null)
				return;
			
			// Converts the frame number into that frame's start time: with 8 frames over 2
			// seconds, frame 3 becomes 0.75 s.
			m_TimeOffset = ( value * m_SpriteSheet.Duration ) / m_SpriteSheet.NumFrames; 
			int frame = m_SpriteSheet.GetFrameIndex( m_TimeOffset );
			m_SpriteSheet.Offset( frame, ref m_FrameOffset );
			
			UpdateFrame();
		}
	}
	
	public bool IsLastFrame
	{
		get 
		{			
			if(m_SpriteSheet == null || m_SpriteSheet.Loop)
				return false;
			
			// Only non-looping sheets can report a last frame, which is true once the final frame
			// index is reached.
			return CurrentFrame+1 == m_SpriteSheet.NumFrames;	
		}
	}
	
	public float AnimRatio
	{
		get
		{
			// Fraction of the sheet's duration elapsed; the time never wraps, so for looping
			// sheets this keeps growing past 1.
			return m_TimeOffset / SpriteSheet.Duration;
		}
	}
	
	/// <summary>
	/// Each reference is fetched only while it is still null, so Awake, Start and OnDestroy can all
	/// call this. In play mode renderer.material gives a per-renderer instance, while in edit mode
	/// the shared material asset is used directly.
	/// </summary>
	public void ensure_links() 
	{
		if( m_Mesh == null )
			m_Mesh = gameObject.GetComponent<MeshRenderer>();
		
		if( m_MatRef == null )
			m_MatRef = Application.isPlaying ? m_Mesh.material : m_Mesh.sharedMaterial;
		
        if( m_ManagerRef == null )
            m_ManagerRef = SpriteManager.Instance;
	}
	
	void Awake()
	{
		ensure_links();
	}
	
	void Start( )
	{		
		// Registration happens here, so a sprite animates only once it has started and only while
		// a SpriteManager instance exists.
		ensure_links();
		
		// gestion du sprite manager
		if( m_ManagerRef != null )
			m_ManagerRef.AddSprite( this );
		else
			Debug.LogError( transform.parent.name + ": Sprite manager needed" );
		
		if( m_SpriteSheet != null )
			UpdateMaterial();
		
		// Initial visibility; OnBecameVisible and OnBecameInvisible keep it current afterwards.
		f_onscreen = renderer.isVisible;
	}
		
	/// <summary>
	/// Moves only the texture offset to the current cell, so UpdateMaterial must already have set
	/// the textures and scale.
	/// </summary>
	void UpdateFrame()
	{		
		if(m_Mesh == null)
		{
			Debug.LogWarning( "le mesh etait absent de " + transform.parent.name );
			
			MeshRenderer mesh = gameObject.GetComponent<MeshRenderer>();
			m_Mesh = mesh;
				
			if(m_Mesh == null)
			{
				Debug.LogError( string.Format( "Le sprite de {0} a besoin d'un mesh", transform.parent.name ) );
			}
		}
	
		if(m_MatRef == null)
			m_MatRef = Application.isPlaying ? m_Mesh.material : m_Mesh.sharedMaterial;
		
		// When alpha is packed in its own half of the texture, each offset is halved along the
		// split axis and the alpha copy is shifted by 0.5 into the other half. Example: with a
		// horizontal split, a cell offset x of 0.5 becomes 0.25 for colour and 0.75 for alpha.
		if(SpriteSheet.AlphaMode != SimpleSprite.SpriteAlphaMode.rgba)
		{
			Vector2 offsetrgb = m_FrameOffset;
			Vector2 offseta = m_FrameOffset;
			if(SpriteSheet.AlphaMode == SimpleSprite.SpriteAlphaMode.alpha_horizontal)
			{
				offsetrgb.x = offsetrgb.x * .5f;
				offseta.x = (offseta.x * .5f) + 0.5f ;
			}
			if(SpriteSheet.AlphaMode == SimpleSprite.SpriteAlphaMode.alpha_vertical)
			{
				offsetrgb.y = offsetrgb.y * .5f;
				offseta.y = (offseta.y * .5f) + 0.5f ;
			}				
			
			m_MatRef.mainTextureOffset = offsetrgb;
			m_MatRef.SetTextureOffset("_AlphaTex", offseta);				
		}
		else
		{
			m_MatRef.mainTextureOffset = m_FrameOffset;
		}
	}
		
	void UpdateMaterial()
	{						
		if(m_MatRef == null)
			m_MatRef = Application.isPlaying ? m_Mesh.material : m_Mesh.sharedMaterial;
				
		// The scale is halved along the split axis as well, so one cell covers the same grid slot
		// inside its half of the texture.
		if(SpriteSheet.AlphaMode != SimpleSprite.SpriteAlphaMode.rgba)
		{
			Vector2 scale = m_FrameScale;
			Vector2 offsetrgb = m_FrameOffset;
			Vector2 offseta = m_FrameOffset;
			if(SpriteSheet.AlphaMode == SimpleSprite.SpriteAlphaMode.alpha_horizontal)
			{
				scale.x *= 0.5f;
				offsetrgb.x = offsetrgb.x * .5f;
				offseta.x = (offseta.x * .5f) + 0.5f ;
			}
			if(SpriteSheet.AlphaMode == SimpleSprite.SpriteAlphaMode.alpha_vertical)
			{
				scale.y *= 0.5f;			
				offsetrgb.y = offsetrgb.y * .5f;
				offseta.y = (offseta.y * .5f) + 0.5f ;
			}	
			m_MatRef.mainTexture = m_SpriteSheet.TextureRGB;
			m_MatRef.mainTextureOffset = offsetrgb;
			m_MatRef.mainTextureScale = scale;
			m_MatRef.SetTexture("_AlphaTex", m_SpriteSheet.TextureA);			
			m_MatRef.SetTextureOffset("_AlphaTex", offseta);
			m_MatRef.SetTextureScale("_AlphaTex", scale);
		}
		else
		{
			m_MatRef.mainTexture = m_SpriteSheet.TextureRGB;
			m_MatRef.mainTextureOffset = m_FrameOffset;
			m_MatRef.mainTextureScale = m_FrameScale;
		}
	}
	
	/// <summary>
	/// Time keeps accumulating even without a sheet. The material changes and the events fire only
	/// when the frame index differs from the last one shown.
	/// </summary>
	public void UpdateSprite()
	{
		m_TimeOffset = m_TimeOffset + Time.deltaTime * Speed;	
		if(m_SpriteSheet != null)
		{
			int frameIndex = m_SpriteSheet.GetFrameIndex( m_TimeOffset );
			if(frameIndex != m_FrameIndex)
			{					
				m_FrameIndex = frameIndex;
				m_SpriteSheet.Offset( frameIndex, ref m_FrameOffset );
				UpdateFrame();
			
				if(OnFrameChange != null)
					OnFrameChange( this, m_FrameIndex );
			
				// On a non-looping sheet the index then stays on the final frame, so this fires
				// once, until the frame index changes again.
				if(IsLastFrame && OnLastFrame != null)
					OnLastFrame( this );
			}
		}
	}
	
	void OnBecameVisible() { f_onscreen = true; }
	void OnBecameInvisible() { f_onscreen = false;}
	
	/// <summary>
	/// Unregisters from the manager, which also disables the renderer, and in play mode destroys
	/// the material instance obtained through renderer.material.
	/// </summary>
	void OnDestroy() {
		
		ensure_links();
		if( m_ManagerRef )
			m_ManagerRef.removeSprite(this);
		if( Application.isPlaying )
			Destroy( m_MatRef );		// the instance made by renderer.material
	}
}
