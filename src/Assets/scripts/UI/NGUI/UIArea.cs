/*
 * Gives a menu item the fixed local size m_w by m_h.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Menus/Area")]
public class UIArea : UIBaseItem
{
    public float m_w;
    public float m_h;

    public override Vector2 LocalSize
    {
        get
        {
            return new Vector2(m_w, m_h);
        }
    }
}
