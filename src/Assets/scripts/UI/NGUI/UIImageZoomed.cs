/*
 * An image held at a fixed scale: each update sets the local zoom to m_CoefZoom - 1, and
 * clickability is forced off.
 */
using UnityEngine;


[ExecuteInEditMode]
[AddComponentMenu ("Menus/Image With Zoom")]
public class UIImageZoomed : UIImage
{
	public float m_CoefZoom=1.0f;
	
    protected override void update ()
    {
        update_children();
		m_localzoom=m_CoefZoom-1;
        if (m_clickable)
		{
			Debug.LogError(string.Format("component UIImageZoomed of {0} cannot be clickable...",name));
			m_clickable=false;
		}
    }

}
