/*
 * Tags a GameObject with the language it is meant for.
 */
using UnityEngine;

public class UILanguageCompatability : MonoBehaviour {
    public SystemLanguage m_ForLanguage;
}
