/*
 * When shown, it sends on_display to components on this object and its children, with none
 * required to answer; when hidden, it empties the pressed, just-pressed and released collections.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Menus/Root of an info side screen dialog")]
public class UISharedSubPage : UIRootItem
{
    public override void Display(bool _f_display)
    {
        if (_f_display)
        {
            BroadcastMessage("on_display", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            m_pressed.Clear();
            m_just_pressed.Clear();
            m_released.Clear();
        }
            
    }    

}
