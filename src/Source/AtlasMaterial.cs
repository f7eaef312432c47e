/*
 * Material that binds a PseudoTexture's color texture and optional alpha texture to _MainTex and
 * _AlphaTex and picks a shader from the texture format and alpha presence. SharedMaterial keeps
 * one material per color texture, using the whole texture; SingleMaterial makes a new material
 * that shows only the PseudoTexture's uvRect.
 */
using UnityEngine;
using System.Collections.Generic;

public class AtlasMaterial : Material
{
	public const string c_default_blend_shader_name = "SimpleSprite/SpriteShaderSeparated";
	public const string c_default_opaque_shader_name = "SimpleSprite/SpriteShaderOpaque";
	public const string c_pvrtc_blend_shader_name = "SimpleSprite/SpriteShaderTransparentOneTexture";
	public const string c_pvrtc_opaque_shader_name = "SimpleSprite/SpriteShaderOpaque";
	
	public PseudoTexture	m_texture;
	
	public bool Shared {
		get { return f_shared; }
	}
	
	public PseudoTexture AtlasTexture {
		get { return m_texture; }
		set {
			m_texture = value;
			apply_textures();
			// Shared materials always use the whole texture, since many sprites with different
			// windows may use them.
			if (Shared) {
				reset_window();
			} else {
				apply_window();
			}
		}
	}
	
	private AtlasMaterial(Shader sh,PseudoTexture t) : base(sh)
	{
		// f_shared is still false during construction, so the uvRect window is applied here;
		// SharedMaterial resets it afterwards.
		AtlasTexture = t;
	}
	
	static Dictionary<Texture,AtlasMaterial> cache_materials = new Dictionary<Texture, AtlasMaterial>();
	
	private void apply_textures()
	{
		if (m_texture == null) {
			SetTexture("_MainTex",null);
			SetTexture("_AlphaTex",null);
			return;
		}
		
		// texture de couleur
		SetTexture("_MainTex",m_texture.rgb);

		if (m_texture.alpha != null) {
			SetTexture("_AlphaTex",m_texture.alpha);
		}
		else
			SetTexture("_AlphaTex",null);
	}
	
	private void reset_window()
	{
		if (m_texture == null) {
			return;
		}
			
		mainTextureOffset = Vector2.zero;
		mainTextureScale = Vector2.one;
		if (m_texture.alpha != null) {
			SetTextureOffset("_AlphaTex",mainTextureOffset);
			SetTextureScale("_AlphaTex",mainTextureScale);
		}
	}
	
	private void apply_window()
	{
		if (m_texture == null) {
			return;
		}
			
		mainTextureOffset = new Vector2(m_texture.uvRect.x,m_texture.uvRect.y);
		mainTextureScale = new Vector2(m_texture.uvRect.width,m_texture.uvRect.height);
		
		if (m_texture.alpha != null) {
			SetTextureOffset("_AlphaTex",mainTextureOffset);
			SetTextureScale("_AlphaTex",mainTextureScale);
		}
	}

	private bool f_shared;
	public static AtlasMaterial SharedMaterial(PseudoTexture tex)
	{
		try	// first try trust, to be efficient
		{
			// A missing key makes the indexer throw, and the catch then builds and caches the
			// material.
			return cache_materials[tex.rgb];
		}
		catch
		{
			AtlasMaterial mtl = SingleMaterial(tex);
			mtl.f_shared = true;
			mtl.reset_window();
			cache_materials.Add(tex.rgb,mtl);
			return mtl;
		}
	}
	
	public static AtlasMaterial SingleMaterial(PseudoTexture tex)
	{
		bool f_opaque = false;
		bool f_pvrtc = false;
		
		switch(tex.rgb.format)
		{
		case TextureFormat.PVRTC_RGB4:
		case TextureFormat.PVRTC_RGB2:
			// A PVRTC color texture with a separate alpha texture is treated as non-PVRTC, so it
			// gets the separated blend shader.
			if (tex.alpha == null) {
				f_opaque = true;
				f_pvrtc = true;
			} else {
				f_opaque = false;
				f_pvrtc = false;
			}
			break;
		
		case TextureFormat.PVRTC_RGBA2:
		case TextureFormat.PVRTC_RGBA4:
			f_opaque = false;
			f_pvrtc = true;
			break;
			
		default:
			// Any other format is opaque only when there is no alpha texture.
			f_opaque = tex.alpha == null;
			f_pvrtc = false;
			break;
		}
		
		if (f_pvrtc) {
			Shader sh = Shader.Find((f_opaque) ? c_pvrtc_opaque_shader_name : c_pvrtc_blend_shader_name);
			AtlasMaterial material = new AtlasMaterial(sh,tex);
			return material;
		} else {
			Shader sh = Shader.Find((f_opaque) ? c_pvrtc_opaque_shader_name : c_default_blend_shader_name);
			AtlasMaterial material = new AtlasMaterial(sh,tex);
			return material;
		}
	}
}
