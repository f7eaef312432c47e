/*
 * Batches a tree of UI items into meshes grouped by depth and material, draws them on repaint, and
 * routes mouse input and page focus for UI pages. UIMeshCache walks the item tree and asks UIMesh
 * for one quad per image, glyph or clipping band. Each item gets a PatchInfo holding its mesh and
 * first vertex, so later position, UV or color changes edit arrays in place, while a content
 * change marks the cache dirty and the next draw rebuilds everything. UIRootItem owns one cache,
 * draws it from OnGUI, and shares a static focus page that alone reads the mouse; UI supplies a
 * frame-smoothed clock and page navigation helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace UICache
{
	/// <summary>
	/// Quads collect in lists until create() copies them into arrays and a Mesh; after that the
	/// patch methods edit the arrays, which update() sends back to the mesh. Nothing here removes a
	/// quad, so an offset stays valid until the owning cache rebuilds.
	/// </summary>
	public class UIMesh // cache pour une texture donnée
	{
		Vector3 [] tbl_vertices;
		Vector2 [] tbl_uv;
		Color[] tbl_colors;
		/// <summary>
		/// One entry per quad, not per vertex: true when that quad's screen rectangle has nonzero
		/// width and height.
		/// </summary>
		bool[] tbl_flags;
		
		/// <summary>
		/// True when at least one quad has nonzero size; draw() skips the mesh otherwise.
		/// Recomputed only inside update().
		/// </summary>
		bool f_any;
		
		List<Vector3> m_vertices = new List<Vector3>();
		List<Vector2> m_uv = new List<Vector2>();
		List<Color> m_colors = new List<Color>();
		List<int> m_indices = new List<int>();
		List<bool> m_flags = new List<bool>();
		
		Mesh m_mesh;
		/// <summary>
		/// Starts true so the first update() builds the mesh through create().
		/// </summary>
		bool f_dirty = true;
		/// <summary>
		/// Z given to vertices added after it is set; vertices already added keep their old z.
		/// </summary>
		public float m_depth;
				
		
		public UIMesh()
		{
		}
		
		/// <summary>
		/// Appends corners (xmin,ymin), (xmin,ymin+h), (xmin+w,ymin+h), (xmin+w,ymin) and returns
		/// the first one's index. Only quads added before create() reach the arrays and the mesh.
		/// Example: the third quad returns 8 and uses indices 8,9,10 and 8,10,11.
		/// </summary>
		public int add_quad(Rect rscreen, Rect rtex, Color color)
		{
			int offset = m_vertices.Count;
			
			float xmin = rscreen.x;
			float ymin = rscreen.y;
			float width = rscreen.width;
			float height = rscreen.height;
			
			m_vertices.Add(new Vector3(xmin, ymin, m_depth));
			m_vertices.Add(new Vector3(xmin, ymin + height, m_depth));
			m_vertices.Add(new Vector3(xmin + width, ymin + height, m_depth));
			m_vertices.Add(new Vector3(xmin + width, ymin, m_depth));
			
			
			
			float uxmin = rtex.x;
			float uymin = rtex.y;
			float uwidth = rtex.width;
			float uheight = rtex.height;
			
			// The vertex at screen ymin gets the top texture edge uymin + uheight, so screen y and
			// texture v run in opposite directions.
			m_uv.Add(new Vector2(uxmin, uymin + uheight));
			m_uv.Add(new Vector2(uxmin, uymin));
			m_uv.Add(new Vector2(uxmin + uwidth, uymin));
			m_uv.Add(new Vector2(uxmin + uwidth, uymin + uheight));
			
			
			m_colors.Add(color);
			m_colors.Add(color);
			m_colors.Add(color);
			m_colors.Add(color);
			
			
			// Two triangles, 0-1-2 and 0-2-3, cover the quad; indices are absolute, hence the
			// added offset.
			m_indices.Add(offset);
			m_indices.Add(offset + 1);
			m_indices.Add(offset + 2);
						
			m_indices.Add(offset);
			m_indices.Add(offset + 2);
			m_indices.Add(offset + 3);	
						
			
			// A zero-size quad stands for a hidden item: it keeps its slot so it can be patched
			// visible later.
			m_flags.Add( rscreen.width != 0 && rscreen.height != 0);
			
			return offset;
		}
		
		/// <summary>
		/// offset is a vertex index from add_quad, plus 4 per later quad of the same item; only x
		/// and y change, z is kept. The arrays exist only after create().
		/// </summary>
		public void patch_coord(int offset, Rect newrect)
		{
			float xmin = newrect.x;
			float xmax = xmin + newrect.width;
			float ymin = newrect.y;
			float ymax = ymin + newrect.height;
			
			tbl_vertices[offset].x = xmin;
			tbl_vertices[offset].y = ymin;
			
			tbl_vertices[offset + 1].x = xmin;
			tbl_vertices[offset + 1].y = ymax;
			
			tbl_vertices[offset + 2].x = xmax;
			tbl_vertices[offset + 2].y = ymax;
			
			tbl_vertices[offset + 3].x = xmax;
			tbl_vertices[offset + 3].y = ymin;
			
			
			// Shifting right by 2 turns a vertex index into a quad index: offset 12 is quad 3.
			tbl_flags[offset >> 2] = newrect.width != 0 && newrect.height != 0;
			
			f_dirty = true;
		}
		
		/// <summary>
		/// Same corner order and v flip as add_quad.
		/// </summary>
		public void patch_uv(int offset, Rect newrect)
		{
			float xmin = newrect.x;
			float ymin = newrect.y;
			float xmax = xmin + newrect.width;
			float ymax = ymin + newrect.height;
			
			tbl_uv[offset].x = xmin;
			tbl_uv[offset].y = ymax;
			tbl_uv[offset + 1].x = xmin;
			tbl_uv[offset + 1].y = ymin;
			tbl_uv[offset + 2].x = xmax;
			tbl_uv[offset + 2].y = ymin;
			tbl_uv[offset + 3].x = xmax;
			tbl_uv[offset + 3].y = ymax;
			
			f_dirty = true;
		}

		/// <summary>
		/// Recolors count consecutive quads of 4 vertices: count 3 from offset 8 touches vertices 8
		/// to 19.
		/// </summary>
		public void patch_colors(int offset, Color color, int count)
		{
			for(int i = 0 ; i < (4 * count) ; ++i)
			{
				tbl_colors[offset + i] = color;
			}
			f_dirty = true;
		}
		
		bool test_any()
		{
			for(int i = 0, iend = tbl_flags.Length ; i != iend ; ++i)
			{
				if (tbl_flags[i]) 
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Freezes the lists into arrays kept for patching and fills a new mesh. Triangles are set
		/// only here, since patches change positions, UVs and colors but never the quad count.
		/// </summary>
		public void create()
		{
			m_mesh = new Mesh();
            m_mesh.Clear();
			
			tbl_vertices = m_vertices.ToArray();
			tbl_uv = m_uv.ToArray();
			tbl_colors = m_colors.ToArray();
			tbl_flags = m_flags.ToArray();
			
			m_mesh.vertices = tbl_vertices;
			m_mesh.uv = tbl_uv;
			m_mesh.colors = tbl_colors;
			m_mesh.triangles = m_indices.ToArray();
			
			f_dirty = false;
		}
		
		/// <summary>
		/// The first dirty call creates the mesh; later ones resend the patched arrays. f_any is
		/// refreshed here, so a patch that hides or shows quads affects draw() only after update().
		/// </summary>
		public void update()
		{
			if (f_dirty)
			{
				if (m_mesh == null)
				{
					create(); // c'est la première vu
				}
				else
				{
					m_mesh.vertices = tbl_vertices;
					m_mesh.uv = tbl_uv;
					m_mesh.colors = tbl_colors;
				}
				
				f_any = test_any();
				f_dirty = false;
			}
		}
		
		/// <summary>
		/// Draws at once with pass 0 of the material; nothing is drawn while f_any is false.
		/// </summary>
		public void draw(Material material, Matrix4x4 localToWorldMatrix)
		{
			if (f_any)
			{
				material.SetPass(0);
				Graphics.DrawMeshNow(m_mesh, localToWorldMatrix);
			}
		}
		
		public void destroy()
		{
			if (m_mesh != null)
				UnityEngine.Object.Destroy(m_mesh);
		}
		
		/// <summary>
		/// Same as the other draw, but takes the matrix from the current camera's transform.
		/// </summary>
		public void draw(Material material)
		{
			if (f_any)
			{
				material.SetPass(0);
				Graphics.DrawMeshNow(m_mesh, Camera.current.transform.localToWorldMatrix);
			}
		}
	}
		
	/// <summary>
	/// Handle an item keeps into the batched geometry: m_offset is the first vertex of its first
	/// quad, m_count its number of quads. m_mesh stays null when the item produced no geometry, and
	/// the change methods then do nothing.
	/// </summary>
	public class PatchInfo
	{
		public UIMeshCache m_cache;
		public UIMesh m_mesh;
		public int m_offset;
		public int m_count;
	
		public void change_coord(Rect newrect)
		{
			change_coord(newrect, 0);
		}
		
		/// <summary>
		/// pos picks a quad within the item, 4 vertices each: for text, pos 2 is the third glyph at
		/// m_offset + 8.
		/// </summary>
		public void change_coord(Rect newrect, int pos)
		{
			if (m_mesh == null)
				return;
			
			m_mesh.patch_coord(m_offset + 4 * pos, newrect);
		}
		
		public void change_uv(Rect newrect)
		{
			change_uv(newrect, 0);
		}
		
		public void change_uv(Rect newrect, int pos)
		{
			if (m_mesh == null)
				return;
				
			m_mesh.patch_uv(m_offset + 4 * pos, newrect);
		}

		public void change_colors(Color color)
		{
			change_colors(color, 1);
		}
		
		/// <summary>
		/// Recolors count quads from the first; the one-argument form recolors only the first quad.
		/// </summary>
		public void change_colors(Color color, int count)
		{
			if (m_cache == null || m_mesh == null)
				return;
			
			m_mesh.patch_colors(m_offset, color, count);
		}
			
		/// <summary>
		/// For changes patching can't express, such as a different number of quads: the whole cache
		/// is rebuilt on the next draw and every item reached gets a new PatchInfo.
		/// </summary>
		public void change_content()
		{
			m_cache.set_dirty();
		}
		
	}
		
	
	/// <summary>
	/// m_dico_mesh holds meshes still being filled, keyed by depth then material; flush() moves
	/// them into m_dico_display, the set draw() iterates.
	/// </summary>
	public class UIMeshCache
	{
		UIBaseItem m_root;

		SortedDictionary<int, Dictionary<Material, UIMesh>> m_dico_mesh = new SortedDictionary<int, Dictionary<Material, UIMesh>>();
		Dictionary<UIMesh, Material> m_dico_display = new Dictionary<UIMesh, Material>();
		/// <summary>
		/// One material per texture; atlas materials are keyed by their RGB texture.
		/// </summary>
		Dictionary<Texture, Material> m_dico_mat = new Dictionary<Texture, Material>();
		
		Shader m_shader = Shader.Find("Mobile/Particles/Alpha Blended");
		Shader m_shader_atlas = Shader.Find("SimpleSprite/SpriteShaderSeparated");
		Material m_zclipper = new Material(Shader.Find("GUI/ZClipper"));
				
		bool f_dirty = true;
		
		public UIMeshCache()
		{
		}
		
		/// <summary>
		/// Visits pending meshes in ascending depth and adds them to the display set, then empties
		/// the pending set so the next get_mesh call creates fresh meshes instead of appending to
		/// flushed ones.
		/// </summary>
		public void flush()
		{
			foreach(KeyValuePair<int, Dictionary<Material, UIMesh>> kl in m_dico_mesh)
				foreach(KeyValuePair<Material, UIMesh> kl2 in kl.Value)
					m_dico_display.Add(kl2.Value, kl2.Key);
			m_dico_mesh.Clear();
		}
		
		/// <summary>
		/// Created on first use and reused after. When the standard shader is missing it logs and
		/// returns null, which get_mesh turns into a detached mesh that is never drawn.
		/// </summary>
		Material get_material(Texture tex)
		{
			if (!m_dico_mat.ContainsKey(tex))
			{
                if (m_shader == null)
                {
                    Debug.LogError("Shader UI standard est absent.");
                    return null;
                }

				Material material = new Material(m_shader);
				material.mainTexture = tex;
                
				m_dico_mat.Add(tex, material);
			}
		
			return m_dico_mat[tex];
		
		}
		
		/// <summary>
		/// With an alpha texture, builds a material on the separated-alpha shader holding both
		/// textures; without one, falls back to the plain path. Both cache under tex.rgb, so
		/// whichever request comes first fixes the material for that RGB texture.
		/// </summary>
		Material get_material(PseudoTexture tex)
		{
			if (!m_dico_mat.ContainsKey(tex.rgb))
			{
				if (tex.alpha != null)
				{
                    if (m_shader_atlas == null)
                        {
                            Debug.LogError("Shader UI standard est absent.");
                            return null;
                        }

				    Material material = new Material(m_shader_atlas);
                    material.SetTexture("_MainTex", tex.rgb);
				    material.SetTexture("_AlphaTex", tex.alpha);

				    m_dico_mat.Add(tex.rgb, material);
				}
				else
					return get_material(tex.rgb);
			}


			return m_dico_mat[tex.rgb];
		}
		
		Dictionary<Material, UIMesh> get_depth(int depth)
		{
			if (!m_dico_mesh.ContainsKey(depth))
			{
				m_dico_mesh.Add(depth, new Dictionary<Material, UIMesh>());
			}
			
			return m_dico_mesh[depth];
		}
		
		/// <summary>
		/// Items sharing depth and material share one mesh and are drawn in one call.
		/// </summary>
		UIMesh get_mesh(int depth, Material mat)
		{
			if (mat == null)
				return new UIMesh();	// no shader: kept out of the display
			Dictionary<Material, UIMesh> dico = get_depth(depth);
			
			if (!dico.ContainsKey(mat))
			{
				dico.Add(mat, new UIMesh());
			}
			return dico[mat];
		}
		
		/// <summary>
		/// Depth-first walk: each item gets a fresh PatchInfo, its quads go into the mesh for its
		/// depth and material, then children follow one level deeper. Items of other kinds, and
		/// images with neither texture, keep a PatchInfo with no mesh.
		/// </summary>
		void buildcache(UIBaseItem item, int depth)
		{
			item.m_patch = new PatchInfo();
			item.m_patch.m_cache = this;
			
			// enregistrer l'item
			depth -= item.m_OrderingDepth;
			
			// depth has already been lowered by m_OrderingDepth: an item at tree depth 3 with
			// ordering depth 2 lands in bucket 1, earlier in sorted order.
			if (item is UIImage)
			{
				UIImage img = (item as UIImage);
				// ImageGood takes priority over Image; the two branches differ only in which
				// texture picks the material.
				if (img.ImageGood != null)
				{
					Material mat = get_material(img.ImageGood);

				    UIMesh cache = get_mesh(depth, mat);
				    int offset;
				    // A hidden image still gets a zero-size quad, so the offset exists when it is
				    // shown by patching.
				    if (item.Visible)
					    offset = cache.add_quad(img.ScreenRect, img.UVRect, Color.white); 
				    else
					    offset = cache.add_quad(new Rect(0, 0, 0, 0), img.UVRect, Color.white);
					item.m_patch.m_mesh = cache;
					item.m_patch.m_offset = offset;
					item.m_patch.m_count = 1;		
				}
				else if (img.Image != null)
				{
					Material mat = get_material(img.Image);
				
				    UIMesh cache = get_mesh(depth, mat);
				    int offset;
				    if (item.Visible)
					    offset = cache.add_quad(img.ScreenRect, img.UVRect, Color.white); 
				    else
					    offset = cache.add_quad(new Rect(0, 0, 0, 0), img.UVRect, Color.white);
					item.m_patch.m_mesh = cache;
					item.m_patch.m_offset = offset;
					item.m_patch.m_count = 1;
				}
			}
			else if (item is UIText)
			{
				UIText txt = (UIText)item;
				
				// One quad per glyph from the parallel pos and uv arrays; offset is the first
				// glyph's vertex. With no glyphs, offset stays 0 and count is 0.
				BitmapString bstr = txt.m_bitmap_string_display;
				if (bstr != null)
				{
					
					Material mat = bstr.mat;
					
				    UIMesh cache = get_mesh(depth, mat);
				    int offset = 0;
				    if (item.Visible)
					    for(int i = 0 ; i < bstr.pos.Length ; ++i)
					    {
							int x = cache.add_quad(bstr.pos[i], bstr.uv[i], bstr.color);
							if (i == 0) offset = x;
					    }
				    else
				    {
						Rect rh0 = new Rect(0,0,0,0);
					    for(int i = 0 ; i < bstr.pos.Length ; ++i)
					    {
							int x = cache.add_quad(rh0,	bstr.uv[i], bstr.color);
							if (i == 0)	offset = x;
						}
					}
					
					item.m_patch.m_mesh = cache;
					item.m_patch.m_offset = offset;
					item.m_patch.m_count = bstr.pos.Length;		
				}
			}
			else if (item is UIClippedArea)
			{
				if (m_zclipper == null)
				{
					Debug.LogError("shader de clipping indisponible");
				}
				else if (((UIClippedArea)item).m_NeverClip == false)
				{
				
					UIClippedArea cp = (UIClippedArea)item;
					
					// m_depth is set on the mesh shared at this depth, so it applies to every quad
					// added to it afterwards.
					UIMesh cache = get_mesh(depth, m_zclipper);
					cache.m_depth = -0.1f; // préfixe avant l'item englobant le clipper (qu'il soit de profondeur +0 ou 1)
					
					Rect rh0 = new Rect(0,0,0,0);
				    int offset;
				    if (item.Visible)
				    {
				    	// Before the children, four black bands, up, down, left and right, go in
				    	// under the clipper material; offset is the first band, m_count covers all
				    	// four.
				    	offset = cache.add_quad(cp.RectUp, rh0, Color.black); 
				    	cache.add_quad(cp.RectDown, rh0, Color.black); 
				    	cache.add_quad(cp.RectLeft, rh0, Color.black); 
				    	cache.add_quad(cp.RectRight, rh0, Color.black); 
				    }
				    else
				    {
				    	offset = cache.add_quad(rh0, rh0, Color.black); 
				    	cache.add_quad(rh0, rh0, Color.black); 
				    	cache.add_quad(rh0, rh0, Color.black); 
				    	cache.add_quad(rh0, rh0, Color.black); 
				    }
				    item.m_patch.m_mesh = cache;
					item.m_patch.m_offset = offset;
					item.m_patch.m_count = 4;
				}
			}
			
			// Both branches recurse the same way, one level below this item's adjusted depth.
			if (item.m_subitems != null)
				foreach(UIBaseItem subitem in item.m_subitems)
				{
					if (subitem is UIClippedArea)
					{
						buildcache(subitem, depth + 1);
					}
					else
					{
						buildcache(subitem, depth + 1);
					}
				}
			
			// Flushing first seals the children's meshes, so the full-screen quad at z 0.1 lands
			// in a new mesh created after them; the second flush seals that quad before any
			// sibling is built.
			if (item is UIClippedArea)
				if (m_zclipper != null)
				{
					flush();
					UIMesh cache = get_mesh(depth, m_zclipper);
					cache.m_depth = 0.1f;
					Rect rh0 = new Rect(0,0,0,0);
					// Covers the current camera's pixel size, so building needs Camera.current to
					// be set.
					Rect rR = new Rect(0, 0, Camera.current.pixelWidth, Camera.current.pixelHeight);
					cache.add_quad(rR, rh0, Color.black); 
					flush();
				}
		}
		
		public void set_dirty()
		{
			f_dirty = true;	
		}
		
		/// <summary>
		/// Destroys every displayed mesh and rebuilds from the root; items reached by the walk get
		/// new PatchInfos pointing at the new meshes.
		/// </summary>
		public void rebuild()
		{
			m_dico_mesh.Clear();
			foreach(UIMesh mesh in m_dico_display.Keys)
				mesh.destroy();
			m_dico_display.Clear();

			buildcache(m_root, 0);
			// Picks up meshes still pending after the walk.
			flush();
						
			f_dirty = false;
		}
		
		// static construct
		public static UIMeshCache create(UIRootItem root)
		{
			UIMeshCache uic = new UIMeshCache();
			uic.m_root = root;
			uic.rebuild();
			
			return uic;
		}
		
		/// <summary>
		/// Rebuilds if dirty, then updates each mesh and draws it with its material and the current
		/// camera's local-to-world matrix.
		/// </summary>
		public void draw()
		{
			if (f_dirty)
				rebuild();
			
			Matrix4x4 w2c = Camera.current.transform.localToWorldMatrix;
			
			foreach(KeyValuePair<UIMesh, Material> kl in m_dico_display)
			{
				kl.Key.update();
				kl.Key.draw(kl.Value, w2c);
			}
		}
	}
}


/// <summary>
/// A page: owns the mesh cache for its item tree, turns mouse input into pressed, just-pressed and
/// released lists and drag calls, and keeps child dialogs in m_pages sorted by m_SortingId.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Menus/Root of a Page")]
public class UIRootItem : UIImage, IComparer<UIRootItem>
{
	public Vector2 m_editionRez;
	
	internal UIIDragItem m_dragged_one;
	private UIBaseItem m_pressed_one;
	
	
	/// <summary>
	/// Filled by input handling after Update has cleared them, so scripts run by update() see the
	/// previous input pass.
	/// </summary>
	internal List<UIBaseItem> m_released = new List<UIBaseItem>();
	internal List<UIBaseItem> m_pressed = new List<UIBaseItem>();
	internal List<UIBaseItem> m_just_pressed = new List<UIBaseItem>();
	
	/// <summary>
	/// Drag origin in screen pixels with y counted from the top.
	/// </summary>
	internal Vector2 m_mouse_start = Vector2.zero;
	internal Vector2 m_mouse_drag = Vector2.zero;
	
	internal string m_caller;
	internal UICache.UIMeshCache m_cache;
	
	ContactTracker m_contact_tracker = new ContactTracker();
	
	
	/// <summary>
	/// Subtraction orders dialogs by ascending m_SortingId.
	/// </summary>
	Comparison<UIRootItem> sort_on_orderingId = delegate(UIRootItem x, UIRootItem y) { return x.m_SortingId - y.m_SortingId; } ;

	internal List<UIRootItem> m_pages = new List<UIRootItem>();
	UIRootItem m_parent;

	int IComparer<UIRootItem>.Compare(UIRootItem a, UIRootItem b)
	{
		return a.m_SortingId - b.m_SortingId;
	}
	
    public UIRootItem()
    {
	}
	
	/// <summary>
	/// Shared by all pages: only the focused page's Update reads the mouse.
	/// </summary>
	internal static Weak<UIRootItem> s_focus = null;
	public bool HasFocus
	{
		get
		{
			return (UIRootItem)s_focus == this;
		}
		// Any assignment, true or false, makes this page the focus.
		set
		{
			s_focus = this;
		}
	}
	
	
	/// <summary>
	/// State machine on button 0: a press records the item under the pointer; holding either starts
	/// or continues a drag once the pointer has moved more than 8 pixels, or reports a continued
	/// press on the same item; release ends the drag with the tracker's speed or reports a click.
	/// </summary>
	private void update_mouse()
	{
		// y is flipped so the origin is top-left, like the item rectangles.
		Vector2 pos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		bool f_using_input = false;
		
		if (Input.GetMouseButtonDown(0))
        {
			m_mouse_start = pos;
			m_mouse_drag = Vector2.zero;
			
			m_dragged_one = null;
			m_pressed_one = null;

			m_contact_tracker.first(pos);
			
	        UIBaseItem cur = find_under_pos(pos);
	        if (cur)
	        {
				cur.pulse();
	            m_just_pressed.Add(cur);
				m_pressed_one = cur;
				f_using_input = true;
			}
        }
        else if (Input.GetMouseButton(0))
        {
			m_contact_tracker.next(pos);

        	// From (100,100), pointer at (106,106) is about 8.49 px away and starts the drag test;
        	// (105,105), about 7.07 px, does not.
        	if (m_dragged_one == null && Vector2.Distance(pos, m_mouse_start) > 8)
        	{
        		// annulation du bouton on pressed
				m_dragged_one = find_under_drag(pos);
				if (m_dragged_one != null)
				{
					// The drag vector runs from the press point, not from the previous frame.
					m_mouse_drag = pos - m_mouse_start;
					m_dragged_one.drag_start(m_mouse_drag);
					f_using_input = true;
        		}
        		else
        		{
		    		// Nothing draggable here: the origin moves to the pointer, so the 8-pixel test
		    		// restarts from this point.
		    		m_mouse_start = pos;
        		}
			}
			
			if (m_dragged_one != null)
			{
				
				m_mouse_drag = pos - m_mouse_start;
				m_dragged_one.drag_do(m_mouse_drag);
				f_using_input = true;
			}
			
			if (m_dragged_one == null)
			{
	            UIBaseItem cur = find_under_pos(pos);
	            if (cur)
	            {
					cur.pulse();
					// Only the item first pressed counts as pressed; sliding onto another item
					// pulses it but reports nothing.
					if (m_pressed_one == cur)
					{
						m_pressed.Add(cur);
						f_using_input = true;
					}
				}
			}
		}
        else if (Input.GetMouseButtonUp(0))
        {
			m_pressed_one = null;

        	if (m_dragged_one != null)
        	{
				m_dragged_one.drag_stop(m_mouse_drag, m_contact_tracker.Speed);
				m_dragged_one = null;
				f_using_input = true;
			}
			else
			{
				UIBaseItem cur = find_under_pos(pos);
				if (cur)
				{
					m_released.Add(cur);
					
					if (cur.audio != null)
					{
						cur.audio.Play();
					}
					
					f_using_input = true;
				}
			}
		}
		// Raises the shared flag while a press or drag is active or this frame's input hit an
		// item.
		if (m_pressed_one != null || m_dragged_one != null || f_using_input == true)
			UI.f_using_input = true;

	}

	/// <summary>
	/// Same scheme per touch, but drags get each frame's deltaPosition with y negated, release
	/// speed is that delta over deltaTime, and a drag starts on the first Moved phase with no
	/// distance threshold. Every touch writes the same m_dragged_one and m_pressed_one.
	/// </summary>
	private void update_touch()
	{
		foreach(Touch t in Input.touches)
		{
			Vector2 pos = new Vector2(t.position.x, Screen.height - t.position.y);
			Vector2 dpos = (t.phase == TouchPhase.Moved) ? new Vector2(t.deltaPosition.x, -t.deltaPosition.y) : Vector2.zero;
			Vector2 speed = (t.phase == TouchPhase.Moved) ? (dpos / t.deltaTime) : Vector2.zero;
			
			bool f_using_input = false;
			
			if (t.phase == TouchPhase.Began)
			{
				m_dragged_one = null;
				m_pressed_one = null;
	
		        UIBaseItem cur = find_under_pos(pos);
		        if (cur)
		        {
					cur.pulse();
		            m_just_pressed.Add(cur);
		            m_pressed_one = cur;
		            f_using_input = true;
				}
			}
			else if (t.phase == TouchPhase.Moved)
			{
				if (m_dragged_one == null)
				{
					// est-ce un drag commencé
					m_dragged_one = find_under_drag(pos);
					if (m_dragged_one != null)
					{
						// oui
						m_dragged_one.drag_start(dpos);
						f_using_input = true;
        			}
				}

				if (m_dragged_one != null)
				{
					// c'est un drag désormais
					m_dragged_one.drag_do(dpos);
					f_using_input = true;
				}
				else
				{
					// pression + drag sur le même item ?
		            UIBaseItem cur = find_under_pos(pos);
		            if (cur)
		            {
		            	cur.pulse();
		            	if (m_pressed_one == cur)
		            	{
							m_pressed.Add(cur);
							f_using_input = true;
						}
					}
				}
			}
			else if (t.phase == TouchPhase.Ended)
			{
				m_pressed_one = null;
				
				if (m_dragged_one != null)
				{
					m_dragged_one.drag_stop(dpos, speed);
					m_dragged_one = null;
					f_using_input = true;
				}
				else
				{
					UIBaseItem cur = find_under_pos(pos);
					if (cur)
					{
						m_released.Add(cur);
						
						if (cur.audio != null)
						{
							cur.audio.Play();
						}
						else
						{
							// Touch releases on an item without its own audio play the default
							// click; the mouse path plays nothing then.
							UISounds.Instance.play(UISounds.Snd.clic);
						}
						
						f_using_input = true;
					}
				}
			}
			
			if (m_pressed_one != null || m_dragged_one != null || f_using_input == true)
				UI.f_using_input = true;
		}
	}

	/// <summary>
	/// Attached scripts run first and read the previous pass's lists; the lists are then cleared
	/// and refilled by the focused page only.
	/// </summary>
	void Update()
	{
		if (!Visible)
			return;
	
		m_localzoom = 0;
	
		update(); // appel des scripts attachés
		
		m_pressed.Clear();
		m_just_pressed.Clear();
		m_released.Clear();
		
		
		if (HasFocus)
		{
	        update_mouse();
        }
    }
		
	/// <summary>
	/// Draws uncached components through on_gui, then cached geometry, then child dialogs in
	/// m_SortingId order after this page. The cache is created on the first play-mode draw; while
	/// there is none, items draw themselves.
	/// </summary>
	void drawthatpage()
	{
		if (!Visible)
			return;
		
			// affichage des composants sans cache d'affichage
		GUITransformer.NativeResolution = m_editionRez;

		on_gui_for_all(false);
	
			// affichage avec cache
		if (Application.isPlaying && m_cache == null)
		{
			m_cache = UICache.UIMeshCache.create(this);
		}
		
		if (m_cache != null)
	    	m_cache.draw();
	    else
	    	on_draw_for_all();

		// affichage des dialogs
		foreach(UIRootItem pg in m_pages)
		    pg.drawthatpage();
	}
	
	
	protected void OnGUI()
	{
		// Draws only on repaint events and only from root pages; dialogs are drawn through their
		// parent.
		if (Event.current.type == EventType.Repaint)
		{
			if (!Visible)
			{
				Debug.LogError("gros probleme " + name);
				return;
			}
			
			if (Parent == null)
        		drawthatpage();
        	
        }
    }
    
    public virtual void Display(bool _f_display)
    {
    	if (_f_display)
	    {
	    	HasFocus = true;
	        enabled = true;
	        BroadcastMessage("on_display", SendMessageOptions.DontRequireReceiver);
	    }
	    else
	    {
	        m_pressed.Clear();
	        m_just_pressed.Clear();
	        m_released = new List<UIBaseItem>();	// a menu may be going through the old list (its button left this page)
	        enabled = false;
	    }
    }
    
	public UIRootItem Parent
	{
		get
		{
			return m_parent;
		}
		// Moves this page from the old parent's m_pages to the new one's and re-sorts it;
		// assigning the current parent does nothing.
		set
		{
			if (m_parent == value)
				return;
			
			if (m_parent != null)
				m_parent.m_pages.Remove(this);
			
			m_parent = value;
			if (m_parent != null)
			{
				m_parent.m_pages.Add(this);
				m_parent.m_pages.Sort(sort_on_orderingId);
			}
		}
	}
	
    /// <summary>
    /// Attaches to the focused page as parent, then takes focus itself.
    /// </summary>
    public void open_dialog()
    {
    	Parent = s_focus;
    	Display(true);
    }
    
    public void close_dialog()
    {
    	Display(false);
		Parent = null;
    }
    
    
    void on_enable()
    {
    	HasFocus = true;
    }
    
    // fait figure de on destroy
    void on_disable()
    {
    	// Focus falls back to the parent if enabled, else to the first enabled page found, else to
    	// none.
    	if (HasFocus)
    	{
    		if (Parent != null && Parent.enabled)
    			s_focus = Parent;
    		else
    		{
				s_focus = null;
				foreach(UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UIRootItem)))
				{
					UIRootItem page = (UIRootItem)o;
					if (page.enabled)
					{
						s_focus = page;
						break;
					}
				}
			}
		}
	}
}

// utilitaires pour l'interface d'un personnage
class UI
{
    /// <summary>
    /// m_current_time advances by frames times a smoothed frame duration, not by raw wall time.
    /// </summary>
    static float m_current_time;
    static float m_deltatime;
    static bool m_f_init;
    static int m_current_frame;
    
    public static bool f_using_input = false;

    /// <summary>
    /// Advances once per frame however often it is read: 3 frames since the last read at dt 0.0167
    /// add about 0.05 s.
    /// </summary>
    static void update_time()
    {
        init();
        
        int new_frame = Time.frameCount;
        if (new_frame == m_current_frame)
            return;

		// m_current_time is absolute time in seconds
        m_current_time += (new_frame - m_current_frame) * m_deltatime;
        m_current_frame = new_frame;
        
        update_dt();
    }
    
    /// <summary>
    /// Real time and frame count at the last dt measurement.
    /// </summary>
    static float mem_time;
    static int mem_frame;
    
    /// <summary>
    /// After 10 or more frames, measures real time elapsed, caps it at 1 s and moves dt 10% toward
    /// the per-frame time. Example: 10 frames in 0.2 s give 0.02, moving 0.01667 to about 0.0170; a
    /// 5 s stall over 10 frames counts as 1 s, giving 0.1.
    /// </summary>
    static void update_dt()
    {
        if (m_current_frame >= mem_frame + 10)
        {
        	float new_time = Time.realtimeSinceStartup;
        	int frames = m_current_frame - mem_frame;
        	
        	float delta = Mathf.Clamp01(new_time - mem_time);
        	float new_dt = delta / frames;
        	
        	m_deltatime = Mathf.Lerp(m_deltatime, new_dt, 0.1f);
        	
        	mem_frame = m_current_frame;
        	mem_time = new_time;
        }
    }

    /// <summary>
    /// Starts the clock at real time since startup with a 60 fps guess for dt.
    /// </summary>
    static void init()
    {
        if (m_f_init)
            return;
            
        m_current_time = Time.realtimeSinceStartup;
        m_current_frame = Time.frameCount;
        m_deltatime = 1.0f / 60.0f;
              
        m_f_init = true;
        
        mem_time = m_current_time;
        mem_frame = m_current_frame;
    }

    public static float CurrentTime        
    {
        get
        {
            update_time();
            return m_current_time;
        }
    }

    public static float DeltaTime
    {
        get
        {
            update_time();
            return m_deltatime;
        }
    }
    
    
    /// <summary>
    /// Instantiates the resource of the same name when no active object has that name, and renames
    /// it so later lookups by that name find it.
    /// </summary>
    public static void check_loaded(string page_name)
	{
		if (GameObject.Find(page_name) == null)
		{
			GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(page_name));
			obj.name = page_name;
		}
	}
	
	// sélection par le nom de l'object
	public static T Item<T>(string pname) where T : Component
	{
		// Null when no active object has the name or it lacks a T.
		GameObject obj = GameObject.Find(pname);
		if (obj == null)
			return null;
		else
			return obj.GetComponent<T>();
	}

	public static UIBaseItem Item(string pname)
	{
		GameObject obj = GameObject.Find(pname);
		return (obj == null) ? null : obj.GetComponent<UIBaseItem>();
	}

	public static UIRootItem Page(string pname)
	{
		return Item<UIRootItem>(pname);
	}
	
	public static UIDialog Dialog(string pname)
	{
		return Item<UIDialog>(pname);
	}
	
	// les fonctions de gestion de la sélection des pages
	public static void GoPage(string pname)
	{
		// Hides every page not named pname and shows the named one; with no match every page ends
		// hidden.
		UIRootItem newone = null;
		foreach(UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UIRootItem)))
		{
			UIRootItem page = (UIRootItem)o;
			if (page.name == pname)
				newone = page;
			else
				page.Display(false);
		}
		
		if (newone != null)
			newone.Display(true);
	}

	public static void GoPage(string pname, Component caller)
	{
		// Records the caller's root page name so GoBack can return there; the caller's root must
		// carry a UIRootItem.
		UIRootItem callerpage = caller.transform.root.GetComponent<UIRootItem>();
		UIRootItem newone = null;
		foreach(UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UIRootItem)))
		{
			UIRootItem page = (UIRootItem)o;
			if (page.name == pname)
				newone = page;
			else
				page.Display(false);
		}
		
		if (newone != null)
		{
			newone.m_caller = callerpage.name;
			newone.Display(true);
		}
	}

	// retour sur la page appelante
	public static void GoBack(Component c)
	{
		// Shows the page stored as m_caller on c's root page, hiding all others.
		GoPage(c.transform.root.GetComponent<UIRootItem>().m_caller);
	}

	// sélection d'un sous-composant de type donné
	public static T SubItem<T>(Component obj, string aname) where T : Component
	{
		// First component of type T on obj or its active descendants whose object has the given
		// name, else null.
		foreach(T item in obj.GetComponentsInChildren<T>())
		{
			if (item.gameObject.name == aname)
				return item;
		}
		return null;
	}

	// sélection d'un sous-composant de type donné par son game objet
	public static T SubItem<T>(GameObject obj, string aname) where T : Component
	{
		// Same search, starting from a GameObject.
		foreach(T item in obj.GetComponentsInChildren<T>())
		{
			if (item.gameObject.name == aname)
				return item;
		}
		return null;
	}

}
