/*
 * A bitmap-font text widget. It caches the text, height, colour and anchor it last rendered, and
 * treats any difference from the public fields as dirty content. When content is dirty, on_gui
 * filters the text, recomputes its size and composes a bitmap string. Every call, it places the
 * rect by its anchor, rescales the string into the rect and writes glyph quads into the patch.
 * Without a patch, on_draw renders the text directly through the font.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Menus/Text")]
public class UIText : UIBaseItem {
    
    public string m_text;
    public int m_textHeight = 0;
    public bool m_OverrideColor = false;
    public Color m_color = Color.cyan;
    public BitmapFont m_font = null;
    public GUIHorizontalAnchor m_hotspot;

    private string mem_text;
    private int mem_height = 0;
    private Vector2 mem_size = new Vector2(8, 8);
    /// <summary>
    /// Starts opposite to m_OverrideColor's default, so the first DirtyContent check is true and
    /// on_gui composes the string.
    /// </summary>
    private bool mem_OverrideColor = true;
    private Color mem_color = Color.magenta;
    private BitmapString m_bitmap_string_content = null;
    internal BitmapString m_bitmap_string_display;
    private GUIHorizontalAnchor mem_hotspot = GUIHorizontalAnchor.Right;

    /// <summary>
    /// Changed content also counts as changed coordinates, since new text or height changes the
    /// rect.
    /// </summary>
    public override bool DirtyCoord
    {
        get { return base.DirtyCoord || DirtyContent; }
        set { base.DirtyCoord = value; }
    }

    public override bool DirtyContent
    {
        get 
        {
            if (m_OverrideColor != mem_OverrideColor)
                return true;
            if (m_hotspot != mem_hotspot)
                return true;
            if (m_textHeight != mem_height)
                return true;
            if (m_OverrideColor)
                if (m_color != mem_color)
                    return true;
            if (base.DirtyContent)
                return true;
            // The getter rewrites m_text with the filtered string; if filtering makes it equal to
            // the cached text, it is no longer dirty.
            if (m_text != mem_text && m_font != null)
                m_text = m_font.filter_string(m_text);
            if (m_text != mem_text)
                return true;
            return false;
        }
        set
        {
            base.DirtyContent = value;
        }
    }

    /// <summary>
    /// Recalculated when text or height differ from what on_gui last cached, or when the cached
    /// size's height doesn't match m_textHeight. Without a font, the cached size (initially 8x8) is
    /// returned.
    /// </summary>
    public override Vector2 LocalSize
    {
        get {
            if (m_font == null)
                return mem_size;
            if (mem_text != m_text || mem_height != m_textHeight)
                mem_size = m_font.CalculateSize(m_text, m_textHeight);
            else
            {
                if (mem_size.y != m_textHeight)
                    mem_size = m_font.CalculateSize(m_text, m_textHeight);
            }
            return mem_size;
        }
    }

    protected override void on_gui()
    {
        if (DirtyContent)
        {
            if (m_font != null)
            {
                m_text = m_font.filter_string(m_text);

                mem_size = m_font.CalculateSize(m_text, m_textHeight);
            }
            mem_text = m_text;
            mem_height = m_textHeight;
            mem_OverrideColor = m_OverrideColor;
            mem_color = m_color;
            mem_hotspot = m_hotspot;

            compose_bitmap_string();
        }

        compute_coordinates();
        // m_rect.x serves as the anchor point: Right shifts the rect left by its full width, and
        // Center by half. For a width of 120, Center moves x back by 60.
        if (m_hotspot == GUIHorizontalAnchor.Right)
            m_rect.x -= m_rect.width;
        if (m_hotspot == GUIHorizontalAnchor.Center)
            m_rect.x -= m_rect.width / 2;
        resize_bitmap_string();

        if (m_patch != null && m_bitmap_string_display != null)
        {
            int size = m_bitmap_string_display.pos.Length;
            // The existing patch is reused when it has enough quads. Quads past the glyph count
            // collapse to an empty rect, so with 5 glyphs and 8 quads, quads 5 to 7 draw nothing.
            if (size <= m_patch.m_count)
            {
                for (int i = 0; i < size; ++i)
                {
                    m_patch.change_coord(m_bitmap_string_display.pos[i], i);
                    m_patch.change_uv(m_bitmap_string_display.uv[i], i);
                }
                m_patch.change_colors(m_bitmap_string_display.color, size);
                Rect r0 = new Rect(0, 0, 0, 0);
                for (int i = size; i < m_patch.m_count; ++i)
                {
                    m_patch.change_coord(r0, i);
                }
            } else
                m_patch.change_content(); // full rebuild
        }
        // Cleared only after the patch update, so the next call recomputes only if a field changes
        // again.
        DirtyCoord = false;
        DirtyContent = false;
    }

    /// <summary>
    /// Drops the rescaled string and marks coordinates dirty, so showing the text again rebuilds
    /// its layout.
    /// </summary>
    protected override void hide()
    {
        base.hide();
        SetDirtyCoord(true);
        m_bitmap_string_display = null;
    }

    protected override void on_draw()
    {
        Rect area = m_rect;

        if (m_font != null)
            if (m_patch == null) // patch has the input
                m_font.Render(new Vector2(area.x, area.y), m_text, area.height, m_OverrideColor? m_color : m_font.TextColor);
    }

    private void resize_bitmap_string()
    {
        // Returns early until compose_bitmap_string has produced content.
        if (m_bitmap_string_content == null)
            return;

        Rect area = m_rect;
        // resize ratio doesn't matter, it'll be always the same for all the text

        m_bitmap_string_display = m_font.RescaleString(m_bitmap_string_content, new Vector2(area.x, area.y), area.height);
        Color c = m_font.TextColor;
        if (m_OverrideColor)
            c = m_color;
        m_bitmap_string_display.color = c;
    }

    private void compose_bitmap_string()
    {
        if (m_font == null)
        {
            m_bitmap_string_content = null;
            m_bitmap_string_display = null;
            return;
        }

        m_bitmap_string_content = m_font.ComposeString(m_text);
    }
}
