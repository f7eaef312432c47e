/*
 * A tree of immediate-mode UI items that positions, lays out, draws and hit-tests itself by
 * walking its child items. Each item caches its sorted child items in m_subitems, rebuilt from the
 * transform's children when its content is dirty. on_gui_for_all recomputes geometry only for
 * dirty items, top-down, so each child reads its parent's freshly computed zoom and global
 * coordinate. on_draw_for_all then draws each parent before its children. find_under_pos and
 * find_under_drag search the same tree depth-first for the item under a screen point. Visibility
 * and dirty flags spread down the tree through the recursive setters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIBaseItem: MonoBehaviour
{
    public Vector2 m_localCoord              = Vector2.zero;
    /// <summary>
    /// Snapshots of the last coordinates, anchors and zoom used by compute_coordinates; DirtyCoord
    /// compares against them, so editing the public fields directly is enough to trigger a
    /// recompute.
    /// </summary>
    private Vector2 mem_localCoord           = Vector2.zero;
    protected Vector2 m_globalCoord          = Vector2.zero;

    protected Rect m_rect = new Rect();
    
    public GUIHorizontalAnchor m_anchorHor;
    private GUIHorizontalAnchor mem_anchorHor= GUIHorizontalAnchor.Center;
    
    public GUIVerticalAnchor m_anchorVer;
    private GUIVerticalAnchor mem_anchorVer  = GUIVerticalAnchor.Center;
    
    public bool m_clickable                  = false;
    
    /// <summary>
    /// Effective scale, equal to this item's (1 + m_localzoom) times the parent's m_zoom; children
    /// read it when they compute their own geometry.
    /// </summary>
    protected float m_zoom                   = 1f;
	private   float mem_localzoom		     = 0f;
	/// <summary>
	/// Temporary relative zoom offset; 0 means no extra scale, and -0.05 shrinks the item by 5
	/// percent before the parent's zoom is applied.
	/// </summary>
	protected float m_localzoom              = 0f;
	
    private bool f_visible                   = true;
    private bool f_dirty_coord               = true;
    private bool f_dirty_content             = true;
    
    private UIBaseItem m_parent_item = null;
    
    public int m_OrderingDepth;
    public int m_SortingId 		= 0;

    /// <summary>
    /// Starts a short shrink pulse that update() then decays back to zero; it has no effect while
    /// the item is hidden.
    /// </summary>
    public void pulse()
    {
		if (Visible)
        	this.m_localzoom = -0.05f;
    }
    public void pulse_up()
    {
		if (Visible)
        	this.m_localzoom = 0.05f;
    }
    public void pulse_up(float amount)
    {
		if (Visible)
        	this.m_localzoom = amount;
    }
    
    /// <summary>
    /// Children that carry a UIBaseItem, in UIComparer order; null when the transform has no
    /// children.
    /// </summary>
    internal UIBaseItem[]  m_subitems      = null;
    internal UICache.PatchInfo m_patch   = null;


    protected void update_children()
    {
		if (Visible)
        if (m_subitems != null)
        {
            int n=m_subitems.Length;
            for(int i=0;i<n;++i)
            {
                m_subitems[i].update();
            }
        }
    }
    
    /// <summary>
    /// Updates the children first, then decays any pulse zoom by 10 percent per call (0.05, 0.045,
    /// 0.0405, ...). Every non-zero step marks the whole subtree dirty, because the children's
    /// positions depend on this zoom. The value snaps to exactly 0 once it falls to float.Epsilon.
    /// </summary>
    protected virtual void update()
    {
        update_children();
        if (Mathf.Abs(m_localzoom) > float.Epsilon)
        {
            SetDirtyCoord(true);
            m_localzoom *= 0.9f;
            if (Mathf.Abs(m_localzoom) <= float.Epsilon)
            {
                m_localzoom = 0;
            }
        }
    }
    
    public Rect ComputedRect { get { return m_rect; } }

    public virtual Vector2 LocalSize
    {
        get
        {
            return new Vector2(8.0f,8.0f);
        }
    }
    
    /// <summary>
    /// True only when the local flag is set and the component is enabled. Setting it propagates the
    /// same value to every child item and marks coordinates dirty. The early return on an unchanged
    /// value stops repeated setter calls from walking the tree again.
    /// </summary>
    public virtual bool Visible { 
    get
    {
        if (!f_visible) return false;
        if (!enabled) return false;
        
        return true;
    }
        set
        {
			if (this.f_visible==value) return;
            this.f_visible = value;
            DirtyCoord=true;
            if (m_subitems!=null)
            foreach(UIBaseItem ui in m_subitems)
                ui.Visible =value;
        }
    }
    
    /// <summary>
    /// Dirty when flagged explicitly or when any watched field differs from its snapshot.
    /// </summary>
    public virtual bool DirtyCoord
    {
        get
        {
            return 
                 f_dirty_coord 
              || m_localCoord!=mem_localCoord
              || m_anchorHor!=mem_anchorHor
              || m_anchorVer!=mem_anchorVer
              || m_localzoom!=mem_localzoom;
            
        }
        set
        {
            f_dirty_coord = value;
        }
    }

    public virtual bool DirtyContent
    {
        get
        {
            return f_dirty_content;
        }
        set
        {
            f_dirty_content = value;
        }
    }
    
    /// <summary>
    /// Marks this item, and when bRecursiv is true the whole subtree, for coordinate recomputation
    /// on the next on_gui_for_all pass.
    /// </summary>
    public void SetDirtyCoord(bool bRecursiv)
    {
        DirtyCoord = true;
        if (!bRecursiv) 
            return;
        
        if (m_subitems != null)
        {
            int n = m_subitems.Length;
            for (int i=0;i<n;++i)
            {
                m_subitems[i].SetDirtyCoord(bRecursiv);
            }
        }
    }

    public void SetDirtyContent(bool bRecursiv)
    {
        DirtyContent = true;
        if (!bRecursiv)
            return;

        if (m_subitems == null)
            return;

        int n=m_subitems.Length;
        for(int i=0;i<n;++i)
        {
            m_subitems[i].SetDirtyContent(bRecursiv);
        }
    }
    
    /// <summary>
    /// Rounds the local coordinate to whole pixels, then derives the zoom, global coordinate and
    /// screen rect from the parent, using the parent item's already computed values.
    /// </summary>
    protected void compute_coordinates()
    {
        m_localCoord.x=Mathf.RoundToInt(m_localCoord.x);
        m_localCoord.y=Mathf.RoundToInt(m_localCoord.y);
        if (transform.parent!=null)
        {
            UIBaseItem parent_item = m_parent_item;
            if (parent_item==null)
            {
                parent_item = transform.parent.GetComponent<UIBaseItem>();
                m_parent_item=parent_item;
            }
            System.Diagnostics.Debug.Assert(parent_item!=null);
            // The zoom compounds down the tree: a local 0.5 under a parent zoom of 2 gives 3.
            m_zoom        = (1.0f+m_localzoom)*parent_item.m_zoom;
            // Subtracting half the growth keeps the item centred. With LocalSize 8x8 and m_zoom
            // 1.5 under an unzoomed parent, the origin moves by -2 and the size becomes 12, so the
            // centre stays 4 pixels in from the original corner.
            m_globalCoord = m_localCoord * parent_item.m_zoom  - 0.5f*(m_zoom-1.0f)*LocalSize              + parent_item.m_globalCoord;
            Vector2 size  = LocalSize*m_zoom;
            m_rect        = GUITransformer.TransformRect(
                new Rect(m_globalCoord.x,m_globalCoord.y,size.x,size.y),
                m_anchorHor,m_anchorVer
            );
            // Children of a non-root item take their parent's anchors. The copy happens after the
            // rect is built and is stored in the snapshots below, so it applies from the next
            // recomputation and does not by itself mark the item dirty.
            if (parent_item is UIRootItem == false)
            {
                m_anchorHor = parent_item.m_anchorHor;
                m_anchorVer = parent_item.m_anchorVer;
            }
        }
        else
        {
            m_zoom        = (1.0f+m_localzoom);
            Vector2 size  = LocalSize*m_zoom;
            m_globalCoord = m_localCoord- 0.5f*(m_zoom-1.0f)*LocalSize;
            m_rect        = GUITransformer.TransformRect(
                new Rect(m_globalCoord.x,m_globalCoord.y,size.x,size.y),
                m_anchorHor,m_anchorVer
            );
        }

        // The snapshots must be refreshed last so that DirtyCoord reads false until a watched
        // field changes again.
        this.mem_anchorHor  = this.m_anchorHor;
        this.mem_anchorVer  = this.m_anchorVer;
        this.mem_localCoord = this.m_localCoord;
        this.mem_localzoom  = this.m_localzoom;
    }
    
    /// <summary>
    /// Default geometry pass; overrides either call this or clear both dirty flags themselves after
    /// computing coordinates.
    /// </summary>
    protected virtual void on_gui()
    {
        compute_coordinates();
        DirtyCoord = false;
        DirtyContent = false;
    }
    
    
    protected virtual void on_draw()
    {
        
    }

    protected virtual void begin_draw_children()
    {    
        
    }
    protected virtual void end_draw_children()
    {    
        
    }
    
    /// <summary>
    /// Draws the item before its children so that the children appear on top. The begin and end
    /// hooks bracket only the children, which lets subclasses change render state around them. A
    /// hidden item skips its whole subtree.
    /// </summary>
    protected void on_draw_for_all()
    {
        if (!Visible)
            return;
        
        on_draw();
        if (m_subitems != null)
        {
            begin_draw_children();
            foreach(UIBaseItem child in m_subitems)
            {
                child.on_draw_for_all();
            }
            end_draw_children();
        }
    }

    /// <summary>
    /// Collects the UIBaseItem components of the direct children and skips children that have none.
    /// The patch is told about the new content only when at least one child exists.
    /// </summary>
    public void rebuild_list()
    {
        if (transform.childCount == 0)
        {
            m_subitems = null;
            return;
        }

        List<UIBaseItem> _rlist = new List<UIBaseItem>();
        foreach(Transform t in transform)
        {
            UIBaseItem element = t.gameObject.GetComponent<UIBaseItem>();
            if (element)
            {
                _rlist.Add (element);
            }
        }
        // Sorts by descending m_OrderingDepth, then by ascending m_SortingId.
        _rlist.Sort(new UIComparer());
        m_subitems = _rlist.ToArray();
        if (m_patch!=null)
        {
            m_patch.change_content();
        }
    }
    
    /// <summary>
    /// Recursive per-frame layout pass. A hidden item stops the recursion for its subtree. Every
    /// visible child is still visited, even when this item is clean.
    /// </summary>
    protected void on_gui_for_all(bool f_force_rebuild)
    {
		if (!Visible)
            return;
		if (DirtyContent || f_force_rebuild)
        {
            int n = transform.childCount;
            // The list is rebuilt only when forced or when children exist but nothing is cached;
            // otherwise the cached order is kept.
            if (f_force_rebuild || ((m_subitems == null) && n != 0))
            {
                rebuild_list();
            }
            if ((n == 0) && (m_subitems != null))
            {
                m_subitems = null;
            }            
        }

        if (DirtyCoord||DirtyContent ||f_force_rebuild)
        {
            on_gui();
        }

        if (m_subitems != null)
        {
            foreach(UIBaseItem child in m_subitems)
            {
                child.on_gui_for_all(f_force_rebuild);
            }
        }
    }
    
    
    public UIIDragItem find_under_drag(Vector2 pos)
    {
        int depth; UIIDragItem result;
        if (find_under_drag(pos,0,out depth, out result))
        {
            return result;
        }
        return null;
    }
    
    /// <summary>
    /// Returns the deepest UIIDragItem whose rect contains pos. A child result replaces the current
    /// one only at a strictly greater depth, so among equally deep hits the first child in the list
    /// wins. A clipped area prunes its subtree when pos lies outside it, so content scrolled out of
    /// view cannot be grabbed.
    /// </summary>
    bool find_under_drag(Vector2 pos, int depth, out int depth_ans, out UIIDragItem item_ans)
    {
        depth_ans = -1;
        item_ans  = null;
        if (!Visible) return false;
        int depth_max = -1;
        UIIDragItem result=null;
        if (this is UIClippedArea)
        {
            // contenu potentiellement invisible
            if (!m_rect.Contains(pos)) return false;
        }
        if (m_subitems != null)
        {
            foreach(UIBaseItem child in m_subitems)
            {
                if (!child.Visible) continue;
                int tmp; UIIDragItem item_tmp;
                if (child.find_under_drag(pos,depth+1,out tmp,out item_tmp))
                {
                    if (tmp > depth_max)
                    {
                        depth_max = tmp;
                        result    = item_tmp;
                    }
                }
            }
        }
        // Child hits always score at least depth + 1, so this item is chosen only when no
        // descendant matched.
        if (m_rect.Contains(pos) && (this is UIIDragItem) && depth_max <= depth)
        {
            result    = (UIIDragItem)this;
            depth_max = depth;        
        }
        if (depth_max >= 0)
        {
            depth_ans = depth_max;
            item_ans  = result;
            return true;
        }
        return false;
    }

   
    public UIBaseItem find_under_pos(Vector2 pos)
    {
        int depth; UIBaseItem result;
        if (find_under_pos(pos,0,out depth, out result))
        {
            return result;
        }
        return null;
    }
    
    /// <summary>
    /// Same depth-first search as find_under_drag, but for clickable items. Each item's
    /// m_OrderingDepth is subtracted from its score, so an item with a larger value loses to an
    /// overlapping sibling.
    /// </summary>
    bool find_under_pos(Vector2 pos, int depth, out int depth_ans, out UIBaseItem item_ans)
    {
        depth_ans = -1;
        item_ans  = null;
        if (!Visible) return false;
        int depth_max = -1;
        UIBaseItem result=null;
        
        depth -= this.m_OrderingDepth;
        
        if (this is UIClippedArea)
        {
            // contenu potentiellement invisible
            if (!m_rect.Contains(pos)) return false;
        }

        if (m_subitems != null)
        {
            foreach(UIBaseItem child in m_subitems)
            {
				if (!child.Visible) continue;
                int tmp; UIBaseItem item_tmp;
                if (child.find_under_pos(pos,depth+1,out tmp,out item_tmp))
                {
                    // Using >= here means a tie goes to the later child in the sorted list.
                    if (tmp >= depth_max)
                    {
                        depth_max = tmp;
                        result    = item_tmp;
                    }
                }
            }
        }
        if (m_rect.Contains(pos) && m_clickable && depth_max <= depth)
        {
            result    = this;
            depth_max = depth;
        }
        if (depth_max >= 0)
        {
            depth_ans = depth_max;
            item_ans  = result;
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Becoming visible spreads down to the children. The message is sent to sibling components
    /// only in play mode, since the component also runs in the editor.
    /// </summary>
    void OnEnable()
    {
        Visible = true;
        if (Application.isPlaying)
        {
            SendMessage("on_enable", SendMessageOptions.DontRequireReceiver);
        }
    }
    
    /// <summary>
    /// Besides clearing visibility, the subtree's rects and patch quads are collapsed to zero so
    /// that nothing stays on screen.
    /// </summary>
    void OnDisable()
    {
        if (Application.isPlaying)
        {
            SendMessage("on_disable", SendMessageOptions.DontRequireReceiver);
        }
        Visible=false;
        hide_all();
    }
    
    /// <summary>
    /// Collapses every quad owned by the patch to an empty rect at the origin.
    /// </summary>
    virtual protected void hide()
    {
        m_rect.Set(0,0,0,0);
        if (m_patch!=null)
        {
            Rect r = new Rect(0,0,0,0);
            for(int i=0;i<m_patch.m_count;++i)
            {
                m_patch.change_coord(r,i);
            }
        }
    }
    private void hide_all()
    {
        hide();
        if (m_subitems!=null)
        foreach(UIBaseItem child in this.m_subitems)
        {
            child.hide_all();
        }
    }
}

public class UIComparer : Comparer<UIBaseItem>
{
    /// <summary>
    /// A negative result places x first, so items with a higher m_OrderingDepth come first; equal
    /// depths are ordered by ascending m_SortingId.
    /// </summary>
    public override int Compare(UIBaseItem x, UIBaseItem y)
    {
		if (x.m_OrderingDepth > y.m_OrderingDepth) return -1;
		if (x.m_OrderingDepth < y.m_OrderingDepth) return  1;
		if (x.m_SortingId > y.m_SortingId) return  1;
		if (x.m_SortingId < y.m_SortingId) return -1;
		return 0;
    }
}
