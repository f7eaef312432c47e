/*
 * On Awake, keeps active only the children tagged for the game's current language.
 */
using UnityEngine;

public class UILanguageChooser : MonoBehaviour {

    private void Awake()
    {
        SystemLanguage sl = Game.Instance.Language;

        // Passing true also finds inactive children, so previously hidden ones can reappear.
        foreach( UILanguageCompatability ulc in gameObject.GetComponentsInChildren<UILanguageCompatability>(true))
        {
            bool b = ulc.m_ForLanguage == sl;
            ulc.GetComponent<UIBaseItem>().enabled = b;
            ulc.gameObject.SetActive(b);
        }
    }
}
