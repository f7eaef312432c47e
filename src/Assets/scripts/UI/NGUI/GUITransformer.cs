/*
 * Sets the page's design size to NativeResolution when both sides are positive, and to the screen
 * otherwise, which gives a scale of 1. The scale is the smaller of the two screen-to-design
 * ratios, so the whole page fits on screen. ScaleFromScreen is its inverse, for turning screen
 * lengths back into design lengths.
 */
using UnityEngine;

// design pixels of the page (top-left origin) to screen pixels: one uniform scale, placed by the anchors
public static class GUITransformer
{
    public static Vector2 NativeResolution { get; set; }

    static Vector2 native
    {
        get
        {
            if (NativeResolution.x > 0 && NativeResolution.y > 0)
                return NativeResolution;
            return new Vector2(Screen.width, Screen.height);
        }
    }

    static float scale
    {
        get
        {
            Vector2 n = native;
            return Mathf.Min(Screen.width / n.x, Screen.height / n.y);
        }
    }

    public static float ScaleFromScreen
    {
        get { return 1f / scale; }
    }

    public static Rect TransformRect(Rect r, GUIHorizontalAnchor hAnchor, GUIVerticalAnchor vAnchor)
    {
        float s = scale;
        Vector2 n = native;
        float x = r.x * s;
        float y = r.y * s;
        // With a 960x640 design on a 1920x1080 screen the scale is 1.6875. A Right anchor keeps
        // the distance to the right edge, so r.x 900 gives 1920 - 60×1.6875 = 1818.75. Center
        // keeps the offset from the middle.
        if (hAnchor == GUIHorizontalAnchor.Right)
            x = Screen.width - (n.x - r.x) * s;
        else if (hAnchor == GUIHorizontalAnchor.Center)
            x = 0.5f * Screen.width + (r.x - 0.5f * n.x) * s;
        if (vAnchor == GUIVerticalAnchor.Bottom)
            y = Screen.height - (n.y - r.y) * s;
        else if (vAnchor == GUIVerticalAnchor.Center)
            y = 0.5f * Screen.height + (r.y - 0.5f * n.y) * s;
        return new Rect(x, y, r.width * s, r.height * s);
    }
}
