/*
 * Shows queued messages one at a time in a panel that rolls out, stays for m_TempsAffichage
 * seconds and rolls back. m_state steps through 0 idle, 1 opening, 2 shown and 3 closing. The
 * animation's Deployed event moves 1 to 2 and Reduced resets to 0, so Update acts only in states 0
 * and 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// UI message rouler du haut
/// </summary>
public class UIinfoPanel : MonoBehaviour {

    public float m_TempsAffichage = 2.0f;

    UIAnimation m_animation;
    Queue<string> m_messages = new Queue<string>();
    int m_state;
    UIText[] gui_textes;
    float m_delay;
    UIRootItem m_root;
	

    /// <summary>
    /// A single instance is kept across scene loads together with its root; a second copy destroys
    /// itself in Awake.
    /// </summary>
    private static UIinfoPanel s_instance = null;

    static public UIinfoPanel Instance
    {
        get
        {
            return s_instance;
        }
    }

    /// <summary>
    /// Messages posted before any instance exists are dropped.
    /// </summary>
    static public void post(string message)
    {
        UIinfoPanel instance = s_instance;
        if (instance == null)
            return;

        instance.m_messages.Enqueue(message);
    }

    void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
            DontDestroyOnLoad(this.gameObject);

            m_animation = GetComponent<UIAnimation>();
            gui_textes = GetComponentsInChildren<UIText>();

            m_animation.Reduced += () => { m_state = 0; };
            m_animation.Deployed += () => { m_state++; };

            m_root = this.transform.root.GetComponent<UIRootItem>();

            DontDestroyOnLoad(m_root.gameObject);
        }
        else
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    void Update()
    {
        switch (m_state)
        {
            case 0:
                if (m_messages.Count > 0)
                {
                    string msg = m_messages.Dequeue();

                    m_state++;

                    m_animation.deploy(true);

                    // '%' splits the message into lines, one per child text; extra lines are
                    // dropped and unused texts are cleared.
                    string[] lines = msg.Split('%');

                    int i;

					int count = Mathf.Min(lines.Length, gui_textes.Length);

                    for (i = 0; i < count; ++i)
                    {
                        gui_textes[i].m_text = lines[i];
                    }

                    for (; i < gui_textes.Length; ++i)
                    {
                        gui_textes[i].m_text = string.Empty;
                    }

                    m_delay = m_TempsAffichage;
                }
                break;

            case 2:
                if (m_delay > 0)
                    m_delay -= UI.DeltaTime;
                else
                {
                    m_animation.deploy(false);
                    ++m_state;
                }
                break;

          
        }
    }
}
