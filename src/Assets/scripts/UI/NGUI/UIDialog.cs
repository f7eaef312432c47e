/*
 * A message box built as a dialog root that is loaded once and reused. ShowMessage stores the
 * message and button labels, and Apply translates them into the dialog's text lines and buttons.
 * Show then attaches the dialog under the current focus root, displays it and remembers the
 * callback. update watches released items by name and closes the dialog before reporting which
 * button ended it.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
[AddComponentMenu("Menus/Root of a Dialog")]
public class UIDialog : UIRootItem
{
    public enum RetButton { Middle, Left, Right };
    
    string m_Message       = string.Empty;
    string m_LeftButton    = string.Empty;
    string m_MiddleButton  = string.Empty;
    string m_RightButton   = string.Empty;

    /// <summary>
    /// Action to be execute when one clic on a button
    /// 
    /// </summary>
   
    Action<RetButton> m_return = null;

    /// <summary>
    /// Shared instance kept by Instance, which recreates the dialog whenever this reference no
    /// longer holds one.
    /// </summary>
    private static Weak<UIDialog> s_instance = null;
	private void Awake()
	{
	}
 
    /// <summary>
    /// Sets the label of a named button and hides the button when its text is empty; a missing
    /// button is ignored.
    /// </summary>
    void set_button(string button, string content)
    {
        UIImage ui = UI.SubItem<UIImage>(this, button);
        if (ui==null) return;
        UIText tui = UI.SubItem<UIText>(ui,"button text");
        ui.enabled = !String.IsNullOrEmpty(content);
        if (tui!=null)
        {
            tui.m_text = content;
        }
    }
    
    /// <summary>
    /// Every child of "message area" must be a UIText, because the conversion below casts each
    /// item. The lines are assigned in name order, so the child names fix the visual order.
    /// </summary>
    public void Apply()
    {

        UIBaseItem area = UI.SubItem<UIArea>(this,"message area");
        area.rebuild_list();
        UIText[] all = System.Array.ConvertAll<UIBaseItem,UIText>(
			area.m_subitems,
			delegate(UIBaseItem input) { return (UIText)input; }
			);
        Array.Sort(all, delegate(UIText x, UIText y){ return String.Compare(x.name, y.name);} );
        foreach(UIText t in all)
        {
            t.m_text = string.Empty;
        }
     
        string[] lines = Translate.translate(m_Message).Split( new char[] { '%' } );
     
        // Centres the lines among the text slots: 5 slots and 2 lines give offset 1, so slots 1
        // and 2 are filled. Lines beyond the last slot are dropped.
        int offset = Mathf.Max(0, (all.Length - lines.Length)/2);
        for(int i = 0; i < lines.Length && i + offset < all.Length; ++i)
        {
            all[i+offset].m_text = lines[i];
        }
    
        
        set_button("button left",   Translate.translate(m_LeftButton));
        set_button("button center", Translate.translate(m_MiddleButton));
        set_button("button right",  Translate.translate(m_RightButton));
    }

    /// <summary>
    /// Only the first recognised released button is handled, and the dialog is closed before the
    /// callback runs so that the callback can open it again.
    /// </summary>
    protected override void update ()
    {
        base.update();
        foreach(UIBaseItem ui in m_released)
        {
            switch(ui.name)
            {
            case "button left":
                close_dialog();
                if (m_return!=null) m_return(RetButton.Left);
                return;
            case "button right":
                close_dialog();
                if (m_return!=null) m_return(RetButton.Right);
                return;
            case "button center":
                close_dialog();
                if (m_return!=null) m_return(RetButton.Middle);
                return;
			case "messageBox close":
				close_dialog();
                // The close box reports Middle when a middle button is shown and Right otherwise.
                if (m_return!=null) m_return(String.IsNullOrEmpty(m_MiddleButton) ? RetButton.Right : RetButton.Middle);
				return;
            }
        }
    }
    
    /// <summary>
    /// Loads the dialog on first use and keeps it disabled until shown. The focus root saved before
    /// loading is put back, so creating the dialog does not change the current focus.
    /// </summary>
    public static UIDialog Instance
    {
        get
        {
            UIDialog inst = s_instance;
            if (!inst)
            {
                var focus = UIRootItem.s_focus;
                UI.check_loaded("MessageBox");
                inst = UI.Dialog("MessageBox");
                inst.enabled = false;
                UIRootItem.s_focus = focus;
                s_instance = inst;
            }
            return inst;
        }
    }

    /// <summary>
    /// The dialog is parented to whichever root has focus at the time of the call.
    /// </summary>
    public void Show(Action<RetButton> action)
    {
        m_return = action;
        Parent    = UIRootItem.s_focus;
        Display(true);
    }
    
    public void ShowMessage(string message, string left, string right, Action<RetButton> action)
    {
        m_Message      = message;
        m_LeftButton   = left;
        m_RightButton  = right;
        m_MiddleButton = string.Empty;
        Apply();
        Show(action);
    }

    public void ShowMessage(string message, Action<RetButton> action)
    {
        m_Message      = message;
        m_LeftButton   = string.Empty;
        m_RightButton  = string.Empty;
        // The single-button form shows only the middle button, with the label "Play" passed
        // through translation in Apply.
        m_MiddleButton = "Play";
        Apply();
        Show(action);
    }
}
