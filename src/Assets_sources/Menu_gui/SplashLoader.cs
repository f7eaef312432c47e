/*
 * Shows the splash page and waits m_StillTime seconds after the level starts. It then loads scene
 * m_LevelToLoad asynchronously while Update writes the load progress into the loading text.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SplashLoader : MonoBehaviour
{
    private bool f_lancement;
    public float m_StillTime = 1;
    public int m_LevelToLoad = 1;

    UIRootItem m_page;

    UIText gui_loading;

    // Use this for initialization
    void Start () {
        f_lancement = false;
		UI.GoPage ("Splash");
        m_page = UI.Page("Splash");


        // Time scale and audio pause are global, so they are reset for the splash.
        Time.timeScale = 1;
        AudioListener.pause = false;

        // gui
        gui_loading = UI.Item<UIText>("loading text");
    }
	
	// Update is called once per frame
	void Update () {
        m_page.SetDirtyCoord(true); // UGLY

        // f_lancement makes the load start only once; StartCoroutine finds load by its name, so
        // renaming the method stops the load.
        if (!f_lancement && (Time.timeSinceLevelLoad > m_StillTime))
        {
            f_lancement = true;
            StartCoroutine("load");
        }

        if (async != null)
        {
            if (async.isDone)
            {
                gui_loading.m_text = "Loaded";
            }
            else
            {
                // Progress is multiplied by 111 and clamped to 0..100, so a progress of 0.5 shows
                // 56%.
                int percentage = Mathf.RoundToInt(Mathf.Clamp(async.progress * 111f, 0f, 100f));

                gui_loading.m_text = string.Format("Loading {0}%", percentage);
            }
        }
        else
            gui_loading.m_text = string.Empty;
    }

    AsyncOperation async;

    IEnumerator load()
    {
        async = Application.LoadLevelAsync(m_LevelToLoad);
        async.priority = 0; // only ONE!

        yield return async;
    }
}
