/*
 * Holds a bitmap font made of one glyph page: per-character metrics, kerning pairs, a texture and
 * a lazily created material. Text is first composed into one quad per glyph in font pixels with
 * matching UV rectangles. It is then rescaled to a screen position and line height, and drawn as a
 * mesh. CalculateSize measures the same layout without building quads.
 */
using System;
using UnityEngine;

[Serializable]
public class BitmapChar
{
    /// <summary>
    /// Character code used as the lookup key. Position and Size are the glyph rectangle in page
    /// pixels, Offset shifts the quad from the pen position, and XAdvance moves the pen.
    /// </summary>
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
    /// <summary>
    /// Parallel arrays: pos[i] and uv[i] describe the same glyph quad.
    /// </summary>
    public Material mat;
    public Color color;
    public Rect[] pos;
    public Rect[] uv;
}

// police bitmap (BMFont) : une page de glyphes, positions en pixels de la page
public class BitmapFont : ScriptableObject
{
    public float m_lineHeight;
    public float m_scaleW;
    public float m_scaleH;
    public BitmapChar[] m_chars;
    public BitmapCharKerning[] m_kernings;
    public Texture2D m_pageTexture;
    public Material m_pageMaterial;
    public Color TextColor = Color.white;

    /// <summary>
    /// Built on the first glyph lookup from m_chars, so later changes to m_chars are not seen;
    /// duplicate ids keep the last entry.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, BitmapChar> m_table;

    public Material PageMaterial
    {
        get
        {
            if (m_pageMaterial == null)
            {
                // Created on first use with the page texture when no material is assigned.
                m_pageMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
                m_pageMaterial.mainTexture = m_pageTexture;
            }
            return m_pageMaterial;
        }
    }

    BitmapChar glyph(char c)
    {
        if (m_table == null)
        {
            m_table = new System.Collections.Generic.Dictionary<int, BitmapChar>();
            if (m_chars != null)
                foreach (BitmapChar bc in m_chars)
                    m_table[bc.Id] = bc;
        }
        BitmapChar result;
        m_table.TryGetValue(c, out result);
        return result;
    }

    /// <summary>
    /// Scans every pair linearly; returns 0 when the pair has no entry.
    /// </summary>
    float kerning(char first, char second)
    {
        if (m_kernings != null)
            foreach (BitmapCharKerning k in m_kernings)
                if (k.FirstChar == first && k.SecondChar == second)
                    return k.Amount;
        return 0;
    }

    /// <summary>
    /// Removes characters the font has no glyph for; null gives an empty string.
    /// </summary>
    public string filter_string(string text)
    {
        if (text == null)
            return string.Empty;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (char c in text)
            if (glyph(c) != null)
                sb.Append(c);
        return sb.ToString();
    }

    // taille du texte pour une hauteur de ligne donnee (0 : hauteur de la police)
    public Vector2 CalculateSize(string text, float height)
    {
        // Scale maps font pixels to the requested height: height 32 with a line height of 16
        // doubles every advance, and height 0 keeps the font's own size.
        float scale = (height > 0) ? height / m_lineHeight : 1f;
        float width = 0;
        if (text != null)
            for (int i = 0; i < text.Length; ++i)
            {
                BitmapChar bc = glyph(text[i]);
                if (bc == null)
                    continue;
                width += bc.XAdvance;
                // Kerning uses the previous character of the string even when that character had
                // no glyph.
                if (i > 0)
                    width += kerning(text[i - 1], text[i]);
            }
        return new Vector2(width * scale, (height > 0) ? height : m_lineHeight);
    }

    // un quad par glyphe, en pixels de la police, origine en haut a gauche
    public BitmapString ComposeString(string text)
    {
        System.Collections.Generic.List<Rect> pos = new System.Collections.Generic.List<Rect>();
        System.Collections.Generic.List<Rect> uv = new System.Collections.Generic.List<Rect>();
        float x = 0;
        if (text != null)
            for (int i = 0; i < text.Length; ++i)
            {
                BitmapChar bc = glyph(text[i]);
                if (bc == null)
                    continue;
                if (i > 0)
                    x += kerning(text[i - 1], text[i]);
                pos.Add(new Rect(x + bc.Offset.x, bc.Offset.y, bc.Size.x, bc.Size.y));
                // V is flipped because glyph positions count from the page's top while texture
                // coordinates start at the bottom: a glyph at y 0, 16 high, on a 256 page gives v
                // 0.9375 and height 0.0625.
                uv.Add(new Rect(bc.Position.x / m_scaleW, 1f - (bc.Position.y + bc.Size.y) / m_scaleH, bc.Size.x / m_scaleW, bc.Size.y / m_scaleH));
                x += bc.XAdvance;
            }
        BitmapString result = new BitmapString();
        result.mat = PageMaterial;
        result.color = TextColor;
        result.pos = pos.ToArray();
        result.uv = uv.ToArray();
        return result;
    }

    // place la chaine composee a l'ecran, avec une hauteur de ligne donnee
    public BitmapString RescaleString(BitmapString bstr, Vector2 position, float height)
    {
        float scale = height / m_lineHeight;
        BitmapString result = new BitmapString();
        result.mat = bstr.mat;
        result.color = bstr.color;
        // The UV array is shared with the composed string, not copied; only positions are scaled
        // and offset.
        result.uv = bstr.uv;
        result.pos = new Rect[bstr.pos.Length];
        for (int i = 0; i < bstr.pos.Length; ++i)
        {
            Rect r = bstr.pos[i];
            result.pos[i] = new Rect(position.x + r.x * scale, position.y + r.y * scale, r.width * scale, r.height * scale);
        }
        return result;
    }

    public void Render(Vector2 position, string text, float height, Color color)
    {
        BitmapString bstr = RescaleString(ComposeString(text), position, height);
        // A new mesh is built and drawn on every call.
        UICache.UIMesh mesh = new UICache.UIMesh();
        for (int i = 0; i < bstr.pos.Length; ++i)
            mesh.add_quad(bstr.pos[i], bstr.uv[i], color);
        mesh.update();
        mesh.draw(bstr.mat);
    }
}
