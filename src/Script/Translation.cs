/*
 * Applies language tables to UI texts. TranslationComponent writes each entry's text into the UI
 * text item of the same name once, at Start. The single Translate instance answers key lookups
 * from code through the static translate. Both pick the table for Game.Instance.Language and fall
 * back to English; when several tables share a language, the last one wins.
 */
using System;

using UnityEngine;

[Serializable]
public class TranslationItem
{
    public string name;
    public string text;
}

[Serializable]
public class TranslationTable
{
    public SystemLanguage language;
    public TranslationItem[] translations;
}

public class TranslationComponent : MonoBehaviour
{
    public TranslationTable[] m_translations;

	// Use this for initialization
	void Start () {
        apply();
	}

    void apply()
    {
        TranslationTable table = this.best_table();

        if (table == null)
            return;

        foreach (TranslationItem ti in table.translations)
        {
            // Entries whose target item doesn't exist are logged and skipped.
            UIText ui = UI.Item<UIText>(ti.name);
            if (ui == null)
            {
                Debug.LogError(string.Format("Unknown translation target {0} ({1})", ti.name, Application.systemLanguage.ToString()));
                continue;
            }

            ui.m_text = ti.text;
        }
    }

    TranslationTable best_table()
    {
        TranslationTable def = null;
        TranslationTable target = null;

        SystemLanguage sl = Game.Instance.Language;

        foreach(TranslationTable tt in m_translations)
        {
            if (tt.language == SystemLanguage.English)
                def = tt;

            if (tt.language == sl)
                target =  tt;
        }

        return target ?? def;
    }

}


public class Translate : MonoBehaviour
{
    public TranslationTable[] m_translations;

    private static Weak<Translate> s_instance;

    /// <summary>
    /// Only the first Translate to wake registers; later ones are logged and ignored by translate.
    /// </summary>
    void Awake()
    {
        if (s_instance.Target == null)
        {
            s_instance = this;
        }
        else
        {
            if (s_instance.Target == this)
                Debug.LogWarning("Translate object already awaken");
            else
                Debug.LogError(string.Format("translation for code should be unique ({0} VS {1}).", s_instance.Target.name, this.name));
        }
    }

    TranslationTable best_table()
    {
        TranslationTable def = null;
        TranslationTable target = null;

        SystemLanguage sl = Game.Instance.Language;

        foreach (TranslationTable tt in m_translations)
        {
            if (tt.language == SystemLanguage.English)
                def = tt;

            if (tt.language == sl)
                target = tt;
        }

        return (target != null)? target: def;
    }

    /// <summary>
    /// Returns the text for key s in the best table, or s itself when there is no instance, no
    /// table or no entry; null and empty keys come back unchanged without logging.
    /// </summary>
    static public string translate(string s)
    {
        if (string.IsNullOrEmpty(s))
            return s;

        if (s_instance.Target == null)
        {
            Debug.LogError("no translation available yet");
            return s;
        }

        Translate tra = s_instance.Target;
        TranslationTable target_table = tra.best_table();

        if (target_table!= null)
        {
            foreach (TranslationItem ti in target_table.translations)
            {
                if (ti.name == s)
                    return ti.text;
            }
        }
       
        Debug.LogError("not in translations :" + s);
        
        return s;
    }
}
