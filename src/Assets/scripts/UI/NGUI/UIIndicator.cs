/*
 * Shows a scroll indicator by placing this area's first child at the same 0 to 1 ratio as the
 * sliding panel's offset inside its clipper.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIIndicator : MonoBehaviour
{
    UIArea       m_area;
    UIBaseItem   m_bullet;
    Vector2            m_ratio = new Vector2(0,0);
    
	public UIClippedArea	m_Clipper;
	public UISlidingPanel 	m_Slider;


    public Vector2 SliderPos
    {
        get
        {
            return m_ratio;
        }
        set
        {
            if (Vector2.Distance(m_ratio,value)>float.MinValue)
            {
                m_ratio = value;
                m_bullet.m_localCoord.x = (m_area.m_w-m_bullet.LocalSize.x)*(Mathf.Clamp01(m_ratio.x));
                m_bullet.m_localCoord.y = (m_area.m_h-m_bullet.LocalSize.y)*(Mathf.Clamp01(m_ratio.y));
                m_bullet.DirtyCoord = true;
            }
        }
    }
    
    void Awake()
    {
        m_area    = GetComponent<UIArea>();
        m_bullet  = m_area.transform.GetChild(0).GetComponent<UIBaseItem>();
    }
	// Update is called once per frame
	void Update () {
		if (m_Clipper!=null)
		{
			try {
				float dw = Mathf.Max(0, m_Slider.m_w-m_Clipper.m_w);
				float dh = Mathf.Max(0, m_Slider.m_h-m_Clipper.m_h);
				// A panel 500 wide in a clipper 200 wide gives dw = 300, so x = -150 yields 0.5
				// and the bullet sits halfway along the free width of the area.
				float vx = (dw>0) ? (-m_Slider.m_localCoord.x / dw) : 0;
				float vy = (dh>0) ? (-m_Slider.m_localCoord.y / dh) : 0;
				SliderPos = new Vector2(vx,vy);
			} catch (System.Exception e) {
				Debug.LogException(e);
			}
		}
	}
}
