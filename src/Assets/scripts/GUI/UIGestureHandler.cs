using UnityEngine;

public struct GestureItem
{
    public Vector2 start;
    public float rotation;
    public float direction;
    public GestureType gesture;
}

public enum GestureType
{
    unknown,
    slide_left,
    slide_right,
    slide_up, 
    slide_down,
    roll_left,
    roll_right
}
