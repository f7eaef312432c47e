// Stand-in for the Unity engine: textures with real pixels, materials, shaders, meshes, renderers, cameras; Graphics, GL and GUI draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, ARGB32 = 5, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33 }
	public enum FilterMode { Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		internal int m_width, m_height;
		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
		public float mipMapBias { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		TextureFormat m_format;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			m_width = width; m_height = height; m_format = format; m_pixels = new Color[width * height];
		}
		public TextureFormat format { get { return m_format; } }
		public Color GetPixel(int x, int y)
		{
			return m_pixels[wrap(y, m_height) * m_width + wrap(x, m_width)];
		}
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < m_pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_pixels, m_pixels.Length);
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (x < 0 || y < 0 || x + blockWidth > m_width || y + blockHeight > m_height) throw new ArgumentException("Texture rectangle is out of bounds");
			if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, m_pixels, (y + j) * m_width + x, blockWidth);
		}
		public Color GetPixelBilinear(float u, float v)
		{
			if (m_width == 0 || m_height == 0) return new Color(0f, 0f, 0f, 0f);
			float fx = u * m_width - 0.5f, fy = v * m_height - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.Lerp(a, b, ty);
		}
		public void Apply() { Apply(true, false); }
		/// <summary>
		/// Apply does nothing here, whereas Unity uploads the pixels to the GPU and can rebuild the
		/// mipmaps.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		int wrap(int i, int n)
		{
			if (wrapMode == TextureWrapMode.Clamp) return i < 0 ? 0 : i >= n ? n - 1 : i;
			i %= n; return i < 0 ? i + n : i;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			Shader s;
			// An unknown shader name gets a new, empty Shader here, whereas Unity's Shader.Find
			// returns null.
			if (!s_shaders.TryGetValue(name, out s) || s == null) { s = new Shader(); s.name = name; s_shaders[name] = s; }
			return s;
		}
	}

	public class Material : Object
	{
		internal Renderer m_owner;
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			foreach (var kv in source.m_textures) m_textures[kv.Key] = kv.Value;
			foreach (var kv in source.m_offsets) m_offsets[kv.Key] = kv.Value;
			foreach (var kv in source.m_scales) m_scales[kv.Key] = kv.Value;
			foreach (var kv in source.m_colors) m_colors[kv.Key] = kv.Value;
		}
		public Shader shader { get; set; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return m_colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		/// <summary>
		/// SetPass always returns true and sets up no render state, unlike Unity.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}

	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color[] m_colors = new Color[0];
		int[] m_triangles = new int[0];
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = (Color[])value.Clone(); } }
		public int[] triangles { get { return (int[])m_triangles.Clone(); } set { m_triangles = (int[])value.Clone(); } }
		public void Clear() { m_vertices = new Vector3[0]; m_uv = new Vector2[0]; m_colors = new Color[0]; m_triangles = new int[0]; }
		internal Vector3[] m_vertices_ref { get { return m_vertices; } }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh
		{
			// The mesh property hands out the shared mesh itself, whereas Unity copies the shared
			// mesh into an instance on first access.
			get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		Material m_shared;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return m_shared; } set { m_shared = value; } }
		public Material material
		{
			get
			{
				if (m_shared == null || m_shared.m_owner != this)
				{
					m_shared = m_shared != null ? new Material(m_shared) : new Material(Shader.Find("Diffuse"));
					m_shared.name += " (Instance)";
					m_shared.m_owner = this;
				}
				return m_shared;
			}
			set { m_shared = value; }
		}
		/// <summary>
		/// isVisible only checks enabled and active here, whereas in Unity it is true only when
		/// some camera sees the renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Vector3[] v = f != null && f.sharedMesh != null ? f.sharedMesh.m_vertices_ref : null;
				if (v == null || v.Length == 0) return new Bounds(transform.position, Vector3.zero);
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 lo = v[0], hi = v[0];
				foreach (Vector3 p in v) { lo = min3(lo, p); hi = max3(hi, p); }
				Vector3 min = m.MultiplyPoint3x4(lo), max = min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 w = m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z));
					min = min3(min, w); max = max3(max, w);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
		static Vector3 min3(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
		static Vector3 max3(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		static bool live(Camera c) { return c.enabled && c.gameObject.activeInHierarchy; }
		public static Camera main
		{
			get { return s_live.OfType<Camera>().FirstOrDefault(c => live(c) && c.tag == "MainCamera"); }
		}
		public static Camera current
		{
			// Camera.current falls back to the main or any live camera here, whereas in Unity it
			// is the camera rendering at that moment and null otherwise.
			get { return main ?? s_live.OfType<Camera>().FirstOrDefault(live); }
		}
		/// <summary>
		/// The pixel rect always spans the whole screen, ignoring any viewport rect a Unity camera
		/// would have.
		/// </summary>
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
	}

	public class Projector : Behaviour { }

	public enum EventType { Repaint = 7 }

	public class Event
	{
		public static Event current;
		public EventType type;
	}

	public static class Graphics
	{
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat) { }
	}

	public static class GL
	{
		public static void Viewport(Rect pixelRect) { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
	}

	public static class GUI
	{
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
	}
}
