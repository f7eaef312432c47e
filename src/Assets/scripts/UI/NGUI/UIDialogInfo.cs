/*
 * A reusable waiting panel, loaded on first use from "Waiting" with the previous focus root kept;
 * Show(true) attaches it under the focused root and displays it.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Menus/Root of a DialogInfo")]
public class UIDialogInfo : UIRootItem {

    
    static Weak<UIDialogInfo> s_instance = null;
	

    
    public static UIDialogInfo Instance
    {
        get
        {
            UIDialogInfo inst = s_instance;
            if (!inst)
            {
                var focus = UIRootItem.s_focus;
                UI.check_loaded("Waiting");
                inst = UI.Item<UIDialogInfo>("Waiting");
                inst.enabled = false;
                UIRootItem.s_focus = focus;
                s_instance = inst;
            }
            return inst;
        }
    }

    /// <summary>
    /// Hiding also detaches the panel from its parent.
    /// </summary>
    public void Show(bool f_show)
    {
        if (f_show)
        {
            Parent    = UIRootItem.s_focus;
            Display(true);
        }
        else
        {
            Display(false);
            Parent=null;
        }
    }
}
