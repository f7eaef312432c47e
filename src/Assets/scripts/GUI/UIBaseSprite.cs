/*
 * Declares horizontal and vertical anchor enumerations, with three values each.
 */
using UnityEngine;
using SimpleSprite;

public enum GUIHorizontalAnchor { Left, Right, Center };
public enum GUIVerticalAnchor { Top, Center, Bottom };
