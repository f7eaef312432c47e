/*
 * Checks the scenery scripts without a ride: terrain and parallax blocks that wrap around the
 * moving camera, followers that copy the bike's position and rotation, bike and rider textures
 * chosen by equipped products, the atlas mipmap bias, and how materials are shared among atlas
 * pseudo-textures. Each test starts with Scene.New and builds inactive objects with their fields
 * set. It then activates them, runs frames, and compares positions, textures and materials.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SceneryTests
{
	/// <summary>
	/// Makes a child of parent, or an inactive root when parent is null, at a local position.
	/// </summary>
	static Transform Node(string name, Component parent, float x, float y = 0, float z = 0)
	{
		var t = Scene.Object(name, parent).transform;
		t.localPosition = new Vector3(x, y, z);
		return t;
	}

	[Fact]
	public void BlocksWrapAroundTheMovingCameraAndFollowersKeepTheirOffsets()
	{
		Scene.New();
		var bike = Scene.Add<Rigidbody>("Bike", null, b => b.useGravity = false);
		// The camera starts 5 m behind, 3 m up and 10 m back from the bike at the origin, and it
		// must keep that offset while the bike moves.
		var camera = Scene.Add<CameraTracking>("Game Camera", null, c => { c.gameObject.AddComponent<Camera>(); c.target = bike.transform; c.transform.position = new Vector3(-5, 3, -10); });
		var terrain = Scene.Add<TerrainPatterns>("Terrain", null, t => t.m_trackCollider = Node("track collider", null, 0).gameObject);
		var blocks = new Transform[4];
		// The blocks are created out of order but laid 12 m apart by index, so the checks below
		// rest on positions, not on child order.
		foreach (int i in new[] { 2, 0, 3, 1 }) blocks[i] = Node("block " + i, terrain, 12 * i);
		var hills = Scene.Add<ParallaxPatterns>("Hills", null, p => { p.scrollingRate = 0.5f; p.blocSize = 20; p.blocksBeforeCamera = 1; });
		var hillBlocks = new Transform[3];
		for (int i = 0; i < 3; ++i) hillBlocks[i] = Node("hill " + i, hills, 20 * i);
		var shadowNode = Node("shadow node", null, 0, -1, 2);
		var wheel = Node("wheel", null, 0);
		var follower = Scene.Add<BikeFollower>("follower", null, f => { f.toFollow = bike.transform; f.toMove = shadowNode; f.toRotate = wheel; });
		var shadow = Scene.Add<ShadowFollows>("shadow", null, s => { s.gameObject.AddComponent<Projector>(); s.toFollow = bike.transform; s.transform.position = new Vector3(1, 5, 0); });
		Scene.Activate(bike, camera, terrain, hills, follower, shadow, shadowNode, wheel, terrain.m_trackCollider.transform);

		// At 60 m/s, 120 frames carry the bike to somewhere between 100 and 140 m, as checked
		// below.
		bike.velocity = new Vector3(60, 0, 0);
		bike.transform.rotation = Quaternion.Euler(0, 30, 0);
		Scene.Frames(120);
		bike.velocity = Vector3.zero;
		Scene.Frames(2);
		Vector3 b = bike.transform.position;
		Assert.InRange(b.x, 100, 140);

		Vector3 cam = camera.transform.position;
		Assert.Equal(new Vector3(b.x - 5, 3, -10), cam);
		// col is the camera's block index. Each block must lie from two blocks behind to one
		// ahead, in a slot whose index mod 4 is its own. For example, camera x 115 gives col 9 and
		// a range of 84 to 120, and block 1 sits at 108 because 9 mod 4 is 1.
		int col = (int)cam.x / 12;
		for (int i = 0; i < 4; ++i)
		{
			float x = blocks[i].position.x;
			Assert.InRange(x, (col - 2) * 12, (col + 1) * 12);
			Assert.Equal(i, (int)x / 12 % 4);
		}
		// The track collider sits at the start of the block before the bike's: bike x 118 puts it
		// at (9 - 1) * 12 = 96.
		Assert.Equal((float)(((int)b.x / 12 - 1) * 12), terrain.m_trackCollider.transform.position.x);

		// The hills move at half the bike's x, and their blocks wrap in local coordinates: bike x
		// 118 puts the hills at 59 with idref 2, so each hill block lies from 20 to 60, in a slot
		// whose index mod 3 is its own.
		Assert.Equal(b.x * 0.5f, hills.transform.position.x, 3);
		int idref = (int)(b.x * 0.5f) / 20;
		for (int i = 0; i < 3; ++i)
		{
			float x = hillBlocks[i].localPosition.x;
			Assert.InRange(x, (idref - 1) * 20, (idref + 1) * 20);
			Assert.Equal(i, (int)x / 20 % 3);
		}

		// The follower keeps the shadow node's starting offset and copies the bike's local
		// rotation onto the wheel.
		Assert.Equal(b + new Vector3(0, -1, 2), shadowNode.position);
		Assert.Equal(bike.transform.localRotation, wheel.localRotation);
		Assert.Equal(b + new Vector3(1, 5, 0), shadow.transform.position);
		Assert.Equal(300, shadow.transform.eulerAngles.y, 2);
		Assert.True(shadow.GetComponent<Projector>().enabled);
		// Once the bike is inactive, the shadow's projector is turned off on the next frame.
		bike.gameObject.SetActive(false);
		Scene.Frames(1);
		Assert.False(shadow.GetComponent<Projector>().enabled);
	}

	[Fact]
	public void BikeAndRiderTexturesFollowTheEquippedProducts()
	{
		Scene.New();
		var game = Scene.Game();
		var look = Menus.Look();
		Scene.Activate(game, look);
		Scene.Frames(1);

		// Equipping sets the rider key and BikeEquipment, and BikeWanted then drives the look.
		// Subsin Tasty uses model 1 with one texture on both its opaque and transparent materials,
		// while wipe7 uses model 0 and the first material set.
		game.m_account.set_key("rider", game.find_good("rider body red").Marker);		// as the shop's equip button does
		game.BikeEquipment = game.find_good("subsin tasty").Marker;
		game.BikeWanted = BikeAppearance.FromCode(game.find_good("subsin tasty").Marker);
		Assert.Equal("Subsin_Tasty_Cadre", look.m_Opaque2.mainTexture.name);
		Assert.Same(look.m_Opaque2.mainTexture, look.m_Transparent2.mainTexture);
		Assert.Equal("Subsin_Tasty_Wheel", look.m_Wheel2.mainTexture.name);
		Assert.Equal(1, look.ModelId);
		Assert.Same(look.m_BodyTextures[(int)EBikerBody.red], look.m_BodyMaterial.mainTexture);

		game.m_account.set_key("rider", game.find_good("rider body blue").Marker);
		game.BikeWanted = BikeAppearance.FromCode(game.find_good("wipe7").Marker);
		Assert.Equal("BikeWipe7_Cadre", look.m_Opaque1.mainTexture.name);
		Assert.Equal("BikeWipe7_Wheel", look.m_Wheel1.mainTexture.name);
		Assert.Equal(0, look.ModelId);
		Assert.Equal(EBikeAppearance.wipe7, game.BikeVisual);
		Assert.Same(look.m_BodyTextures[(int)EBikerBody.blue], look.m_BodyMaterial.mainTexture);
	}

	[Fact]
	public void AtlasBiasAppliesAndAtlasMaterialsAreSharedPerTexture()
	{
		Scene.New();
		var ground = new[] { new Texture2D(16, 16), new Texture2D(16, 16) };
		var optim = Scene.Add<AtlasOptim>("Atlas Ground", null, a => a.m_textures = ground);
		Scene.Activate(optim);
		// Setting Bias applies it as the mipmap bias of every texture in m_textures.
		GameObject.Find("Atlas Ground").GetComponent<AtlasOptim>().Bias = 1;	// as BikeMove.atlas_bias does on a low frame rate
		Assert.Equal(new[] { 1f, 1f }, ground.Select(t => t.mipMapBias));

		var atlas = new Texture2D(256, 256, TextureFormat.RGB24, false);
		var alpha = new Texture2D(256, 256, TextureFormat.Alpha8, false);
		// Each pseudo-texture is a rect of one shared RGB atlas with an alpha atlas, found again
		// by name or by asset path; an unknown name gives null.
		Func<string, Rect, PseudoTexture> pseudo = (name, uv) => {
			var p = ScriptableObject.CreateInstance<PseudoTexture>();
			p.name = name; p.key = "Assets/Atlas/" + name + ".png"; p.rgb = atlas; p.alpha = alpha; p.uvRect = uv;
			return p;
		};
		var coin = pseudo("coin", new Rect(0, 0, 0.25f, 0.25f));
		var heart = pseudo("heart", new Rect(0.5f, 0.5f, 0.25f, 0.25f));
		Assert.Same(heart, PseudoTexture.FindByName("heart"));
		Assert.Same(coin, PseudoTexture.FindByAssetPath("Assets/Atlas/coin.png"));
		Assert.Null(PseudoTexture.FindByName("star"));

		// Pseudo-textures on the same atlas share one material that shows the whole atlas, while
		// SingleMaterial gives a material of its own, offset and scaled to the rect. A texture
		// without alpha gets the opaque shader and a different shared material.
		var shared = AtlasMaterial.SharedMaterial(coin);
		Assert.Same(shared, AtlasMaterial.SharedMaterial(heart));
		Assert.True(shared.Shared);
		Assert.Equal(AtlasMaterial.c_default_blend_shader_name, shared.shader.name);
		Assert.Same(atlas, shared.mainTexture);
		Assert.Same(alpha, shared.GetTexture("_AlphaTex"));
		Assert.Equal(Vector2.one, shared.mainTextureScale);

		var single = AtlasMaterial.SingleMaterial(heart);
		Assert.NotSame(shared, single);
		Assert.Equal(new Vector2(0.5f, 0.5f), single.mainTextureOffset);
		Assert.Equal(new Vector2(0.25f, 0.25f), single.GetTextureScale("_AlphaTex"));
		var opaque = pseudo("sky", new Rect(0, 0, 1, 1));
		opaque.rgb = new Texture2D(64, 64, TextureFormat.RGB24, false); opaque.alpha = null;
		Assert.Equal(AtlasMaterial.c_default_opaque_shader_name, AtlasMaterial.SharedMaterial(opaque).shader.name);
		Assert.NotSame(shared, AtlasMaterial.SharedMaterial(opaque));
	}
}
