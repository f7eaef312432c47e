/*
 * Declares a serializable enumeration of four sprite alpha modes.
 */
using UnityEngine;
using System;

namespace SimpleSprite
{
    [Serializable]
    public enum SpriteAlphaMode
    {
        rgba,
        alpha_horizontal,
        alpha_vertical,
        alpha_separated
    };
}
