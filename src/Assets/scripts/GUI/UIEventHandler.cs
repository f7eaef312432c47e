using UnityEngine;

/// <summary>
/// Implementers must provide all three callbacks, even if some are left empty.
/// </summary>
public interface UIIDragItem
{
    /*
        Drag start callback
    */
    void drag_start(Vector2 initial);

    /*
        Drag move callback
        Call as long as user touch screen    
    */
    void drag_do(Vector2 depl);

    /*
        Drag done callback
        In addition to drag total distance, we also get the inertial speed of the drag.
    */
    void drag_stop(Vector2 depl, Vector2 speed);

}
