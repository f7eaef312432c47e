/*
 * Describes an animation laid out as a grid of frames in a texture, with an optional separate
 * alpha texture. It converts playback time into a frame index and that index into a UV offset.
 * Duration is the frame count divided by the frame rate, and UpdateCache stores it together with
 * the reciprocal cell sizes. The setters for columns, rows, frames, rate and loop refresh that
 * cache, but a sheet filled by serialization needs UpdateCache before use, which SpriteLibrary
 * calls.
 */
using UnityEngine;

namespace SimpleSprite
{
	[System.Serializable]
	public class SpriteSheet 
	{		
		[SerializeField]
		internal SpriteAlphaMode m_AlphaMode;
		[SerializeField]
		internal Texture2D m_Texture;
		[SerializeField]
		internal Texture2D m_TextureA;		
		[SerializeField]
		internal int m_NumCols;		
		/// <summary>
		/// Cached 1/m_NumCols, the UV width of one cell; m_1Rows below holds the height the same
		/// way.
		/// </summary>
		private float m_1Cols;
		[SerializeField]
		internal int m_NumRows;		
		private float m_1Rows;
		[SerializeField]
		internal int m_NumFrames;
		[SerializeField]
		internal float m_FrameRate;
		[SerializeField]
		internal float m_OffsetX;
		[SerializeField]
		internal float m_OffsetY;
		[SerializeField]
		internal float m_ScaleX;
		[SerializeField]
		internal float m_ScaleY;
		[SerializeField]
		internal bool m_Loop;

		[SerializeField]
		internal string m_Name = string.Empty;
		
		/// <summary>
		/// Cached playback length in seconds, m_NumFrames / m_FrameRate.
		/// </summary>
		private float m_Duration;
		
		public SpriteSheet() {}
		
		/// <summary>
		/// Single-frame sheet with no alpha texture: one cell covering the whole texture at unit
		/// scale, and a rate of 0, so the duration is 0 and the frame index is always 0.
		/// </summary>
		public SpriteSheet( string name, Texture2D texture_rgb ) : 
			this(name, texture_rgb, null, 1, 1, 0, 0, 1, 1, 1, 0,false, SpriteAlphaMode.rgba ) { }
			
		public SpriteSheet(
						string name, /* be able to pick animations by name */
						Texture2D texture_rgb, /* Source texture para */
						Texture2D texture_a, /* Alpha texture para */
						int numCols, /* Column count */
						int numRows, /* Row count */
						float offsetX, /* Offset x */
						float offsetY, /* Offset y */
						float scaleX, /* Scale X */
						float scaleY, /* Scale Y */
						int numFrames, /* Total frame count */
						float frameRate, /* Framerate the original was created at */
						bool loop, /* Do we loop? */
						SpriteAlphaMode alphamode ) /* determines how to render source texture */
		{
			m_Name = name;
			m_Texture = texture_rgb;
			m_TextureA = texture_a;			
			m_NumCols	= numCols;
			m_NumRows	= numRows;
			m_OffsetX	= offsetX;
			m_OffsetY	= offsetY;
			m_ScaleX	= scaleX;
			m_ScaleY	= scaleY;
			m_NumFrames	= numFrames;
			m_FrameRate	= frameRate;
			m_Loop		= loop;				
			m_AlphaMode	= alphamode;
			UpdateCache();
		}
		
		public bool IsAnimation { get { return m_NumFrames > 1f; } }
		
		public string Name { get { return m_Name; } set { m_Name = value; } }
		
		public Texture2D TextureRGB { get { return m_Texture; } set { m_Texture = value; } }
		public Texture2D TextureA { get { return m_TextureA; } set { m_TextureA = value; } }		
		
		public int NumCols { get { return m_NumCols;} set{ m_NumCols = value; UpdateCache(); } }
		public int NumRows { get { return m_NumRows;} set{ m_NumRows = value; UpdateCache(); } }
		public int NumFrames { get { return m_NumFrames; } set{ m_NumFrames = value; UpdateCache(); } }
			
		public float OffsetX { get { return m_OffsetX; } set{ m_OffsetX = value; } }
		public float OffsetY { get { return m_OffsetY; } set{ m_OffsetY = value; } }
			
		public float ScaleX { get { return m_ScaleX; } set{ m_ScaleX = value; } }
		public float ScaleY { get { return m_ScaleY; } set{ m_ScaleY = value; } }
		
		public float FrameRate { get { return m_FrameRate;} set{ m_FrameRate = value; UpdateCache(); } }
		public bool Loop { get { return m_Loop; } set{ m_Loop = value; UpdateCache(); } }
		
		public float Duration { get{ return m_Duration; } }
		
		public SpriteAlphaMode AlphaMode{ get{ return m_AlphaMode; } set { m_AlphaMode = value; } }
		
		
		/// <summary>
		/// A zero duration pins frame 0. Looping wraps the time into [0, Duration); otherwise any
		/// time at or beyond the end stays on the last frame. Example: 8 frames at 4 fps last 2 s,
		/// and a looping time of 5.3 wraps to 1.3, which is frame 5.
		/// </summary>
		public int GetFrameIndex( float time )
		{
			if(Duration == 0f) return 0;
		
			if(m_Loop)
			{
				time = Mathf.Repeat( time, Duration );
				return (int)( m_NumFrames * ( time / Duration ) );
			}
		
			if(time >= Duration)
				return m_NumFrames - 1;
			
			return (int)( m_NumFrames * ( time / Duration ) );
		}
		
		public Vector2 Offset( float time )
		{
			Vector2 a = new Vector2();
			Offset( time, ref a );
			return a;
		}
		
		public void Offset(float time, ref Vector2 offset )
		{
			int frame = GetFrameIndex( time );
			Offset( frame, ref offset );
		}
		
		public Vector2 Offset( int frame )
		{
			Vector2 a = new Vector2();
			Offset( frame, ref  a ) ;
			return a;
		}
		
		/// <summary>
		/// Frames run left to right, then top to bottom, while UV y grows upward, so row r sits at
		/// 1 - (r+1)/rows. Example: with 4 columns and 2 rows, frame 5 is column 1 of row 1, which
		/// gives the offset (0.25, 0). A frame count of 0 throws DivideByZeroException in the
		/// modulo.
		/// </summary>
		public void Offset( int frameIndex, ref Vector2 offset )
		{
			frameIndex %= NumFrames;
			offset.x = (m_1Cols * (frameIndex%m_NumCols));
			offset.y = 1f - (m_1Rows * (1 + Mathf.Floor( (float)frameIndex/(float)m_NumCols )));
		}
		
		/// <summary>
		/// A zero rate gives a zero duration, which GetFrameIndex treats as a still frame. Example:
		/// 12 frames at 24 fps last 0.5 s.
		/// </summary>
		public void UpdateCache() 
		{ 
			if(m_FrameRate == 0f)		
				m_Duration = 0f;
			else
				m_Duration = m_NumFrames / m_FrameRate;
		
			// evite les calculs à cahque fois.
			m_1Cols 	= 1f/m_NumCols; 	
			m_1Rows 	= 1f/m_NumRows; 
		}
	}
}
