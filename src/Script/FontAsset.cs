using System;
using UnityEngine;

[Serializable]
public class BitmapChar
{
    public int Id;
    public Vector2 Position;
    public Vector2 Size;
    public Vector2 Offset;
    public int Page;
    public float XAdvance;
}

[Serializable]
public class BitmapCharKerning
{
    public int FirstChar;
    public int SecondChar;
    public float Amount;
}

public class BitmapString
{
    public Material mat;
    public Color color;
    public Rect[] pos;
    public Rect[] uv;
}
