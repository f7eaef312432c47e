/*
 * A draggable content panel inside a clipping parent, which snaps into place afterwards. While
 * dragging, the local offset follows the pointer and is clamped so the content can't move beyond
 * the parent's edges. On release, the drag speed becomes the starting velocity of a per-axis
 * damped spring. Each update then works out an offset that lines a child up with the viewport and
 * steps the spring toward it in closed form over one frame.
 */
using UnityEngine;
using System;
using System.Linq;

[ExecuteInEditMode]
[AddComponentMenu("Menus/Sliding Panel")]
public class UISlidingPanel : UIArea, UIIDragItem {

    /// <summary>
    /// When true, snapping centres the child nearest the parent's centre; otherwise it uses the
    /// corner-based cell alignment.
    /// </summary>
    public bool m_UseCenterAlgo = false;
    
    /// <summary>
    /// The viewport, found in Start; while it is null, clamp_pos always returns zero, which pins
    /// the panel at the origin.
    /// </summary>
    private UIClippedArea m_parent;

    /// <summary>
    /// Offset at drag start; drag_do and drag_stop add the total displacement to it rather than
    /// accumulating steps.
    /// </summary>
    private Vector2 m_start_coord = Vector2.zero;
    /// <summary>
    /// Spring velocity per axis: it is seeded by drag_stop, zeroed by drag_start and advanced by
    /// solve each update.
    /// </summary>
    private Vector2 m_speed = Vector2.zero;

    /// <summary>
    /// Spring stiffness and damping: w0 = sqrt(k) and khi = c / (2 sqrt(k)). With k = 80 and c = 4,
    /// w0 ≈ 8.94 and khi ≈ 0.22, so the underdamped solver runs.
    /// </summary>
    public float k = 80;
    public float c = 4;

    #region UIDragItem implementation
    void UIIDragItem.drag_start(Vector2 initial)
    {
        // Screen-space drag values are converted to UI units before they are applied.
        Vector2 starting = initial * GUITransformer.ScaleFromScreen;
        m_start_coord = m_localCoord; // the coordinates start without displacement
        m_localCoord = clamp_pos(m_start_coord + starting);
        m_speed = Vector2.zero; // motion stops
        if (DirtyCoord)
            SetDirtyCoord(true);
    }

    void UIIDragItem.drag_do(Vector2 depl)
    {
        Vector2 current = depl * GUITransformer.ScaleFromScreen;
        m_localCoord = clamp_pos(m_start_coord + current);
        if (DirtyCoord)
            SetDirtyCoord(true);
    }

    /// <summary>
    /// The final position is applied, and the release speed becomes the spring's initial velocity,
    /// so the panel keeps gliding.
    /// </summary>
    void UIIDragItem.drag_stop(Vector2 depl, Vector2 speed)
    {
        Vector2 ending = depl * GUITransformer.ScaleFromScreen;
        Vector2 speeding = speed * GUITransformer.ScaleFromScreen;
        m_localCoord = clamp_pos(m_start_coord + ending);
        m_speed = speeding;
        if (DirtyCoord)
            SetDirtyCoord(true);
    }

    #endregion

    /// <summary>
    /// Destroy only takes effect later in the frame, so the children are also detached at once and
    /// no longer sit under this transform when rebuild_list runs.
    /// </summary>
    public void clear()
    {
        // destroy children
        foreach (Transform o in transform)
        {
            UnityEngine.Object.Destroy(o.gameObject);
        }
        transform.DetachChildren();

        rebuild_list();

        SetDirtyContent(true);
        SetDirtyCoord(true);
    }    

    protected override void update()
    {
        base.update();

        if (!Visible)
            return;

        // Offset that the snap should cancel: the spring drives position + delta toward zero, so
        // the position settles at -delta.
        Vector2 deltatarget = m_UseCenterAlgo ? magnet_decal_by_center() : magnet_decal_by_cell();

        // Example on one axis: position 10 and delta -30 give x = -20; the spring pulls that
        // toward 0, and subtracting delta moves the position toward 30.
        Vector2 magnet_target = m_localCoord;        
        magnet_target += deltatarget;
        
        solve(ref magnet_target.x, ref m_speed.x);
        solve(ref magnet_target.y, ref m_speed.y);

        magnet_target -= deltatarget;

        m_localCoord = clamp_pos(magnet_target);

        // Guards against NaN from the arithmetic, for example a zero-sized rect in the snap
        // ratios, so it can't persist into later frames.
        if (float.IsNaN(m_localCoord.x))
            m_localCoord.x = 0;
        if (float.IsNaN(m_localCoord.y))
            m_localCoord.y = 0;

        if (float.IsNaN(m_speed.x))
            m_speed.x = 0;
        if (float.IsNaN(m_speed.y))
            m_speed.y = 0;

        if (DirtyCoord)
            SetDirtyCoord(true);
    }

    /// <summary>
    /// A missing parent makes transform.parent null and throws; the catch leaves m_parent null,
    /// which disables clamping and snapping.
    /// </summary>
    private void Start()
    {
        try
        {
            m_parent = transform.parent.GetComponent<UIClippedArea>();
        }
        catch { }
    }

    /// <summary>
    /// Grows this panel to at least the parent's size, then limits the offset to [-(own size -
    /// parent size), 0]. For example, content 500 wide in a 200-wide parent allows x from -300 to
    /// 0.
    /// </summary>
    private Vector2 clamp_pos(Vector2 newpos)
    {
        if (m_parent)
        {
            if (m_w < m_parent.m_w)
                m_w = m_parent.m_w;
            if (m_h < m_parent.m_h)
                m_h = m_parent.m_h;

            float rw = m_w - m_parent.m_w;
            float rh = m_h - m_parent.m_h;
            newpos.x = Mathf.Clamp(newpos.x, -rw, 0f);
            newpos.y = Mathf.Clamp(newpos.y, -rh, 0f);
            return newpos;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Overlap must be strict, so rects that only touch at an edge count as not intersecting.
    /// </summary>
    private bool intersection_exists(Rect a, Rect b)
    {
        Vector2 a1 = new Vector2(a.xMin, a.yMin);
        Vector2 a2 = new Vector2(a.xMax, a.yMax);
        Vector2 b1 = new Vector2(b.xMin, b.yMin);
        Vector2 b2 = new Vector2(b.xMax, b.yMax);

        Vector2 c1 = Vector2.Max(a1, b1);
        Vector2 c2 = Vector2.Min(a2, b2);
        if (c1.x < c2.x && c1.y < c2.y)
            return true;
        return false;
    }

    /// <summary>
    /// Produces a negative width or height when the rects don't overlap, so its caller checks
    /// intersection_exists first.
    /// </summary>
    private Rect intersection(Rect a, Rect b)
    {
        Vector2 a1 = new Vector2(a.xMin, a.yMin);
        Vector2 a2 = new Vector2(a.xMax, a.yMax);
        Vector2 b1 = new Vector2(b.xMin, b.yMin);
        Vector2 b2 = new Vector2(b.xMax, b.yMax);

        Vector2 c1 = Vector2.Max(a1, b1);
        Vector2 c2 = Vector2.Min(a2, b2);
        return new Rect(c1.x, c1.y, c2.x - c1.x, c2.y - c1.y);        
    }

    /// <summary>
    /// Returns the smallest rect that contains both rects.
    /// </summary>
    private Rect union(Rect a, Rect b)
    {
        Vector2 a1 = new Vector2(a.xMin, a.yMin);
        Vector2 a2 = new Vector2(a.xMax, a.yMax);
        Vector2 b1 = new Vector2(b.xMin, b.yMin);
        Vector2 b2 = new Vector2(b.xMax, b.yMax);

        Vector2 c1 = Vector2.Min(a1, b1);
        Vector2 c2 = Vector2.Max(a2, b2);
        return new Rect(c1.x, c1.y, c2.x - c1.x, c2.y - c1.y);
    }
    
    /// <summary>
    /// Picks the non-empty child whose centre is closest to the parent's centre. It then converts
    /// that child's offset inside this panel's computed rect into local units. Example: child x
    /// 350, panel x 50, width 600 and LocalSize.x 300 give xp = 0.5 and xf = 150. With no parent or
    /// no candidate, it falls back to the current position.
    /// </summary>
    private Vector2 magnet_decal_by_center()
    {
        if (m_parent == null)
            return m_localCoord;

        Vector2 referencePoint = m_parent.ComputedRect.center;
        
        if(m_subitems != null)
        {
            float smallest_dist = float.MaxValue;
            UIBaseItem closest = null;
            foreach(UIBaseItem i in m_subitems)
            {
                Rect locrect = i.ComputedRect;
                if (locrect.width == 0 || locrect.height == 0)
                    continue;

                float locdist = Vector2.Distance(locrect.center, referencePoint);
                
                if(locdist < smallest_dist)
                {
                    smallest_dist = locdist;
                    closest = i;
                }
            }

            if(closest != null)
            {
                Vector2 current_area = new Vector2(closest.ComputedRect.x, closest.ComputedRect.y);
                float xp = (current_area.x - ComputedRect.x) / ComputedRect.width;
                float yp = (current_area.y - ComputedRect.y) / ComputedRect.height;
                float xf = Mathf.Round(xp * LocalSize.x);
                float yf = Mathf.Round(yp * LocalSize.y);
                return new Vector2(xf, yf);
            }
        }
        
        return m_localCoord;
    }


    /// <summary>
    /// Bounds the children whose centres lie inside the viewport, falling back to the first child
    /// if there are none. It clips the viewport to those bounds, then chooses which corner of the
    /// bounds to align with the viewport. That corner's position relative to the content is
    /// returned in local units.
    /// </summary>
    private Vector2 magnet_decal_by_cell()
    {
        if (m_parent == null)
            return Vector2.zero;

        Rect my_area = m_parent.ComputedRect;
        Rect content = ComputedRect;
        Rect locrectbound = my_area;
        
        bool fillsh = true;
        if (m_subitems != null)
        {            
            foreach (UIBaseItem i in m_subitems)
            {
                Rect locrect = i.ComputedRect;
                if (my_area.Contains(locrect.center))
                {
                    if (fillsh)
                    {
                        locrectbound = locrect;
                        fillsh = false;
                    }
                    else
                        locrectbound = union(locrectbound, locrect);
                }
            }

            if (fillsh)
            {
                if (m_subitems.Length > 0)
                {
                    locrectbound = m_subitems[0].ComputedRect;
                    fillsh = false;
                }
            }
        }

        // Returns the current position when there is nothing to align, or when a zero-sized rect
        // would make the ratios below divide by zero.
        if (fillsh || (my_area.width == 0 && my_area.height == 0) || (content.width == 0 || content.height == 0))
            return m_localCoord;

        if (intersection_exists(my_area, locrectbound))
            my_area = intersection(my_area, locrectbound);

        Vector2[] mypoints = new Vector2[4];
        Vector2[] their_points = new Vector2[4];
        Vector2[] delta_normes = new Vector2[4];

        mypoints[0] = new Vector2(my_area.xMin, my_area.yMin);
        mypoints[1] = new Vector2(my_area.xMax, my_area.yMin);
        mypoints[2] = new Vector2(my_area.xMin, my_area.yMax);
        mypoints[3] = new Vector2(my_area.xMax, my_area.yMax);

        their_points[0] = new Vector2(locrectbound.xMin, locrectbound.yMin);
        their_points[1] = new Vector2(locrectbound.xMax, locrectbound.yMin);
        their_points[2] = new Vector2(locrectbound.xMin, locrectbound.yMax);
        their_points[3] = new Vector2(locrectbound.xMax, locrectbound.yMax);

        delta_normes[0] = their_points[0] - mypoints[0];
        delta_normes[1] = their_points[1] - mypoints[1];
        delta_normes[2] = their_points[2] - mypoints[2];
        delta_normes[3] = their_points[3] - mypoints[3];

        // Bit 1 selects the max-x side and bit 2 the max-y side, matching the corner order
        // min/min, max/min, min/max, max/max. A far side is chosen only when the bounds reach the
        // content's far edge (within 1 unit) and that corner is closer than the min corner.
        int id = 0;

        if (their_points[1].x >= content.xMax - 1 && delta_normes[1].magnitude < delta_normes[0].magnitude)
            id += 1;
        if (their_points[2].y >= content.yMax - 1 && delta_normes[2].magnitude < delta_normes[0].magnitude)
            id += 2;

        Vector2 target = their_points[id];
        // For a far corner, subtracting the viewport size makes the bounds' far edge line up with
        // the viewport's far edge, instead of its near edge.
        switch (id)
        {
            case 0: break;
            case 1: target.x -= m_parent.ComputedRect.width; break;
            case 2: target.y -= m_parent.ComputedRect.height; break;
            case 3: target.x -= m_parent.ComputedRect.width; target.y -= m_parent.ComputedRect.height; break;
        }

        float xp = (target.x - content.x)/content.width;
        float yp = (target.y - content.y)/content.height;

        return new Vector2(Mathf.Round(xp * LocalSize.x), Mathf.Round(yp * LocalSize.y));
    }

    /// <summary>
    /// Steps x'' + c·x' + k·x = 0 forward by one frame, choosing the solver by damping ratio.
    /// Within 6.6 units of rest (but not exactly at it), the velocity first loses 10% per call,
    /// which helps the panel settle.
    /// </summary>
    private void solve(ref float x, ref float xp)
    {
        if (x != 0 && Mathf.Abs(x) < 6.6f)
        {
            xp = xp * 0.9f;
        }

        float w0 = Mathf.Sqrt(k);
        float khi = c / (2 * Mathf.Sqrt(k));

        if (khi < 1)
            solve_under(ref x, ref xp, w0, khi);
        else if (khi > 1)
            solve_over(ref x, ref xp, w0, khi);
        else
            solve_critical(ref x, ref xp, w0);
    }

    /// <summary>
    /// Underdamped case: x(t) = e^(-khi·w0·t)·(x0·cos(wt) + B·sin(wt)), where B = (khi·w0·x0 + v0)
    /// / w.
    /// </summary>
    private void solve_under(ref float x, ref float xp, float w0, float khi)
    {
        float dt = UI.DeltaTime;
        float w = w0 * Mathf.Sqrt(1 - khi * khi);
        float x0 = x;
        float xpp0 = 1 / w * (khi * w0 * x + xp);
        x = Mathf.Exp(-khi * w0 * dt) * (x0 * Mathf.Cos(w * dt) + xpp0 * Mathf.Sin(w * dt));
        // The derivative reuses the updated x, which already equals the decaying term in x(t).
        xp = -khi * w0 * x + Mathf.Exp(-khi * w0 * dt) * w * (-x0 * Mathf.Sin(w * dt) + xpp0 * Mathf.Cos(w * dt));
    }

    /// <summary>
    /// r1 and r2 are the real roots of r² + c·r + k. A and B satisfy A + B = x0 and A·r1 + B·r2 =
    /// v0.
    /// </summary>
    private void solve_over(ref float x, ref float xp, float w0, float khi)
    {
        float dt = UI.DeltaTime;
        float r1 = -khi * w0 + w0 * Mathf.Sqrt(khi * khi - 1);
        float r2 = -khi * w0 - w0 * Mathf.Sqrt(khi * khi - 1);
        float A = x + (r1 * x - xp) / (r2 - r1);
        float B = -(r1 * x - xp) / (r2 - r1);
        x = A * Mathf.Exp(r1 * dt) + B * Mathf.Exp(r2 * dt);
        xp = A * r1 * Mathf.Exp(r1 * dt) + B * r2 * Mathf.Exp(r2 * dt);
    }

    /// <summary>
    /// Critical case: x(t) = (u0 + v0·t)·e^(-w0·t), with v0 = x'(0) + w0·x0 chosen to match the
    /// initial velocity.
    /// </summary>
    private void solve_critical(ref float x, ref float xp, float w0)
    {
        float dt = UI.DeltaTime;
        float Exp = Mathf.Exp(-w0 * dt);
        float u0 = x;
        float v0 = xp + w0 * x;
        x = (u0 + v0 * dt) * Exp;
        xp = (v0 - (u0 + v0 * dt) * w0) * Exp;
    }

}
