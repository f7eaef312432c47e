/*
 * Declares text origin (four corners or centre) and pixel or normalized units.
 */
using UnityEngine;

public enum TextOrigin { TopLeft, TopRight, BottomLeft, BottomRight, Center};
public enum TextUnits { Pixels, ScreenNormalized};
