/*
 * An area that clips the drawing of its children to its own on-screen rect. After the base layout
 * pass, on_gui clamps the rect to the screen and converts it into a bottom-left-origin GL
 * viewport. It also pushes the four screen bands around the rect into its patch.
 * begin_draw_children and end_draw_children switch the GL viewport and pixel matrix to that rect
 * around the children and then restore the current camera's.
 */
using UnityEngine;


[ExecuteInEditMode]
[AddComponentMenu ("Menus/Clipper (Sliding Root)")]
public class UIClippedArea : UIArea
{
	//! Do not clip the area when not playing... to see the whole list
	public bool m_StopClippingWhenEditting;
    //! Never clip... may be used when clipping is done with shaders or external
    public bool m_NeverClip;
	
    /// <summary>
    /// Full-width band above the area, from the top of the screen down to the area's top edge.
    /// </summary>
    public Rect RectUp
    { 
        get
        {
            return new Rect(0,0,Screen.width, this.m_rect.yMin);
        }
    }
    
    public Rect RectDown
    { 
        get
        {
            return new Rect(0,this.m_rect.yMax, Screen.width, Screen.height - this.m_rect.yMax);
        }
    }
    
    public Rect RectLeft
    { 
        get
        {
            return new Rect(0,this.m_rect.yMin, this.m_rect.xMin, this.m_rect.height);
        }
    }
	
    public Rect RectRight
    { 
        get
        {
            return new Rect(this.m_rect.xMax, this.m_rect.yMin, Screen.width - this.m_rect.xMax, this.m_rect.height);
        }
    }
    
    /// <summary>
    /// invr is the visible rect in GL viewport coordinates (origin at the bottom); visr is the same
    /// region in GUI coordinates (origin at the top).
    /// </summary>
    Rect invr;
    Rect visr;
    
    protected override void on_gui()
    {
        base.on_gui();
        float screen_w = Screen.width;
        float screen_h = Screen.height;
        
        visr=m_rect;
        invr=m_rect;

        // Trims the parts of the rect that lie off screen. A rect at x = -30 with width 100
        // becomes x = 0 with width 70.
        if (visr.x < 0.0f)
        {
           visr.width = Mathf.Max(0,visr.width + visr.x); 
           visr.x = 0;
        }
        if (visr.xMax >= screen_w)
        {
            visr.x = Mathf.Min(screen_w,visr.x);
            visr.width = screen_w - visr.x;
        }
        if (visr.y < 0.0f)
        {
           visr.height = Mathf.Max(0,visr.height + visr.y); 
           visr.y = 0;
        }
        if (m_rect.yMax >= screen_h)
        {
            visr.y = Mathf.Min(screen_h,visr.y);
            visr.height = screen_h - visr.y;
        }
        invr.x     = visr.x;
        invr.width = visr.width;
        // Flips the vertical axis: with a screen height of 600 and visr spanning y 100 to 300, the
        // viewport starts at 300.
        invr.y     = screen_h - visr.yMax;
        invr.height= visr.height;
        
        // Patch slots 0 to 3 receive the up, down, left and right bands, in that order.
        if (m_patch!=null)
        {
            m_patch.change_coord(RectUp,   0);
            m_patch.change_coord(RectDown, 1);
            m_patch.change_coord(RectLeft, 2);
            m_patch.change_coord(RectRight,3);
        }
        
    }
    
    /// <summary>
    /// The pixel matrix maps visr onto the viewport, so children keep drawing in screen GUI
    /// coordinates while output is limited to the visible rect.
    /// </summary>
    protected override void begin_draw_children()
    {
        if (Application.isEditor && m_StopClippingWhenEditting && !Application.isPlaying)
            return;
        if (m_NeverClip)
            return;
        GL.Viewport(invr);
		GL.LoadPixelMatrix(visr.xMin, visr.xMax, visr.yMax, visr.yMin);
    }

    protected override void end_draw_children()
    {
        if (Application.isEditor && m_StopClippingWhenEditting && !Application.isPlaying)
            return;
        if (m_NeverClip)
            return;
        // Restores the full camera viewport and matrix so that later siblings draw unclipped.
        GL.Viewport(Camera.current.pixelRect);
		GL.LoadPixelMatrix(
            Camera.current.pixelRect.xMin, Camera.current.pixelRect.xMax, 
            Camera.current.pixelRect.yMax, Camera.current.pixelRect.yMin);
    }

}
