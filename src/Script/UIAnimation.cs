/*
 * deploy only sets the direction. Each Update then moves m_ratio by UI.DeltaTime/m_Duration toward
 * 1 or 0, and place turns that ratio into a position, so after Awake the item sits at m_Reduced.
 */
using System;
using UnityEngine;

// fait glisser l'item entre sa place repliee et sa place deployee
public class UIAnimation : MonoBehaviour {

    public Vector2 m_Reduced;
    public Vector2 m_Deployed;
    public float m_Duration = 0.5f;

    public event Action Deployed;
    public event Action Reduced;

    UIBaseItem m_item;
    float m_ratio;          // 0 replie, 1 deploye
    bool f_deploy;
    bool f_moving;

    void Awake()
    {
        m_item = GetComponent<UIBaseItem>();
        place();
    }

    public void deploy(bool f_deployed)
    {
        f_deploy = f_deployed;
        f_moving = true;
    }

    void Update()
    {
        if (!f_moving)
            return;

        // A duration of zero or less finishes in a single frame.
        float step = (m_Duration > 0) ? UI.DeltaTime / m_Duration : 1f;
        m_ratio = Mathf.Clamp01(m_ratio + (f_deploy ? step : -step));
        place();

        // Deployed or Reduced fires once on reaching the end, even when deploy was called while
        // the item was already there.
        if (m_ratio == (f_deploy ? 1f : 0f))
        {
            f_moving = false;
            Action done = f_deploy ? Deployed : Reduced;
            if (done != null)
                done();
        }
    }

    void place()
    {
        // Eases the motion: a ratio of 0.25 gives 0.15625, and 0.5 gives 0.5.
        float t = m_ratio * m_ratio * (3f - 2f * m_ratio);
        m_item.m_localCoord = m_Reduced + (m_Deployed - m_Reduced) * t;
        m_item.SetDirtyCoord(true);
    }
}
