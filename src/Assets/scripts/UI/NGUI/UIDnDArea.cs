/*
 * A draggable area whose local position follows drag gestures and stays inside its parent UIArea.
 * The drag callbacks add the scaled screen displacement to the position captured at drag_start,
 * clamp the result and mark the subtree dirty. Clamping also records the position as a 0 to 1
 * ratio of the free space, which RatioVector and RatioH read and can set.
 */
using UnityEngine;

[AddComponentMenu("Menus/DnD Item Area")]
[ExecuteInEditMode]
public class UIDnDArea : UIArea, UIIDragItem
{
	UIArea m_parent  = null;
	
	Vector2 m_start_coord = Vector2.zero;

    Vector2 m_ratio       = Vector2.zero;
	
	/// <summary>
	/// The offset is always relative to the position saved here, so drag_do and drag_stop take the
	/// total displacement since the start rather than per-frame steps.
	/// </summary>
	void UIIDragItem.drag_start(Vector2 initial)
	{
		Vector2 depl = initial * GUITransformer.ScaleFromScreen;
		m_start_coord = this.m_localCoord;
		this.m_localCoord=clamp_pos(m_start_coord+depl);
		if (DirtyCoord)
			SetDirtyCoord (true);
	}
	
	void UIIDragItem.drag_do(Vector2 depl)
	{
		Vector2 _depl = depl * GUITransformer.ScaleFromScreen;
		this.m_localCoord=clamp_pos(m_start_coord+_depl);
		if (DirtyCoord)
			SetDirtyCoord (true);
	}
	
	void UIIDragItem.drag_stop(Vector2 depl, Vector2 speed)
	{
		Vector2 _depl = depl * GUITransformer.ScaleFromScreen;
		this.m_localCoord=clamp_pos(m_start_coord+_depl);
		if (DirtyCoord)
			SetDirtyCoord (true);
	}
	
	protected override void update()
	{
		base.update ();
        if (Visible == false) return;
		// Clamping again each frame keeps the area in bounds after outside changes to its position
		// or size.
		this.m_localCoord = clamp_pos(this.m_localCoord);
		if (DirtyCoord)
			SetDirtyCoord (true);
	}
	
	/// <summary>
	/// With no parent transform the lookup throws and is caught, leaving m_parent null so that
	/// positions pass through unclamped.
	/// </summary>
	void Start()
	{
		try {
			m_parent=transform.parent.GetComponent<UIArea>();
		}
		catch 
		{
		}
	}
	
	/// <summary>
	/// An area larger than its parent is first shrunk to the parent's size. With a parent width of
	/// 300 and an own width of 100, x is clamped to 0..200, so x = 250 becomes 200 and x = 50 gives
	/// a ratio of 0.25.
	/// </summary>
	Vector2 clamp_pos(Vector2 newpos)
	{
		if (m_parent) 
		{
			if (this.m_w>m_parent.m_w)
			{
				Debug.LogWarning ("DnD Area's width is too large");
				this.m_w=m_parent.m_w;
			}
			if (this.m_h>m_parent.m_h)
            {
				Debug.LogWarning ("DnD Area's heigth is too large");
				this.m_h=m_parent.m_h;
			}
			float max_x=m_parent.m_w-this.m_w;
			float max_y=m_parent.m_h-this.m_h;
			newpos.x=Mathf.Clamp(newpos.x,0,max_x);
			newpos.y=Mathf.Clamp(newpos.y,0,max_y);
            // A zero range gives ratio 0 instead of dividing by zero.
            m_ratio.x = max_x > 0 ? newpos.x / max_x : 0f;
            m_ratio.y = max_y > 0 ? newpos.y / max_y : 0f;
			return newpos;
		}
		else
		{
			return newpos;
		}
	}

    public Vector2 RatioVector
    {
        get 
        {    
            return m_ratio;
        } 
        // Turns a ratio back into a position, using m_parent directly, so a parent UIArea must
        // have been found. The new coordinate differs from its snapshot, so DirtyCoord picks it up
        // without an explicit flag.
        set
        {
            if (m_ratio != value)
            {
                float max_x = m_parent.m_w-this.m_w;
			    float max_y = m_parent.m_h-this.m_h;
                Vector2 r   = new Vector2(max_x*value.x,max_y*value.y); 
                m_localCoord= clamp_pos(r); 
            }
        }
    }

    public float RatioH
    {
        get 
        {    
            return m_ratio.x;
        } 
        set
        {
            Vector2 r   = m_ratio;
            r.x         = value;
            RatioVector = r; 
        }
    }
}
