/*
 * A textured UI item that draws either a whole Texture, a sub-rectangle of one, or an atlas entry
 * described by a PseudoTexture. on_gui resolves the pixel rect into UV coordinates and a local
 * size, then computes the screen rect and pushes the rect and UVs to the patch when there is one.
 * on_draw draws the same rect and UVs directly through GUI or Graphics.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("Menus/Image")]
public class UIImage: UIBaseItem
{
    public PseudoTexture  m_pseudo;
    
    public Texture        m_image;
    private Material material;
    public Rect           m_imageRect    = new Rect(0,0,0,0);

    protected Rect        m_texture_rect = new Rect(0,0,0,0);

   
    
    protected Vector2     m_localsize      = new Vector2(0,0);
    
    
    public Rect ScreenRect { get { return m_rect; } }

    public  Rect UVRect 
    { 
        get
        {
            return m_texture_rect;
        }
        
    }

    public Texture Image 
    {
        get
        {
            return m_pseudo!=null ?
                m_pseudo.rgb : m_image;
        }
        // Changing the texture can change the size, so the whole subtree's coordinates are marked
        // dirty along with this item's content.
        set 
        {
            SetDirtyContent(false);
            SetDirtyCoord(true);
            m_image = value; 
            if (m_patch!=null)
            {
                m_patch.change_content();
            }
        }
    }
    public PseudoTexture ImageGood 
    {
        get
        {
            return m_pseudo;
        }
        set 
        {
            SetDirtyContent(false);
            SetDirtyCoord(true);
			// Clearing the cached material makes on_draw fetch the shared material for the new
			// atlas entry.
			material = null;
            m_pseudo = value; 
            if (m_patch!=null)
            {
                m_patch.change_content();
            }
        }
    }
    
    
    public override Vector2 LocalSize
    {
        get
        {
            return m_localsize;
        }
    }
    
    /// <summary>
    /// When an atlas entry is set it wins: the plain texture is cleared, and the UVs and size come
    /// from the entry. Otherwise an all-zero m_imageRect means the whole texture is used.
    /// </summary>
    protected override void on_gui()
    {
        if (m_pseudo!=null)
        {
            m_image     = null;
            m_texture_rect = m_pseudo.uvRect;
            
            m_imageRect.x = 0;
            m_imageRect.y = 0;
            m_imageRect.width  = m_pseudo.width;
            m_imageRect.height = m_pseudo.height; 
            
            m_localsize.x = m_pseudo.width;
            m_localsize.y = m_pseudo.height;
        }
        
        
        if ((m_imageRect.x == 0) && (m_imageRect.y == 0) && (m_imageRect.width == 0) && (m_imageRect.height == 0))
        if (m_image != null)
        {
            m_imageRect.x = 0;
            m_imageRect.y = 0;
            m_imageRect.width = m_image.width;
            m_imageRect.height = m_image.height;
        }
        if (m_image!=null)
        {
            // Converts the pixel rect into normalised UVs. A 256x128 texture with rect
            // (64,32,32,32) gives UV (0.25, 0.25, 0.125, 0.25).
            m_texture_rect.x = m_imageRect.x / m_image.width;
            m_texture_rect.y = m_imageRect.y / m_image.height;
            m_texture_rect.width = m_imageRect.width / m_image.width;
            m_texture_rect.height = m_imageRect.height / m_image.height;
            m_localsize.x = m_imageRect.width;
            m_localsize.y = m_imageRect.height;
        }
        // This must run after m_localsize is set, because compute_coordinates reads LocalSize.
        compute_coordinates();
        if (m_patch!=null)
        {
            m_patch.change_coord(m_rect);
            m_patch.change_uv(m_texture_rect);
        }
        DirtyContent = false;
        DirtyCoord   = false;
    }
    
    /// <summary>
    /// After on_gui, at most one of the two paths draws, because an atlas entry clears m_image. The
    /// atlas material is cached until the entry changes or is removed.
    /// </summary>
    protected override void on_draw()
    {
        if (m_image != null)
        {
            GUI.DrawTextureWithTexCoords(m_rect, m_image, m_texture_rect);
        }
        if (m_pseudo!=null)
        {
			if (material == null)
            	material = AtlasMaterial.SharedMaterial(m_pseudo);
			Graphics.DrawTexture(m_rect, m_pseudo.rgb, m_pseudo.uvRect, 0, 0, 0, 0, material);
        }
		else if (material!=null)
		{
          	material = null;
		}
    }
}
