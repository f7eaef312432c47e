/*
 * Builds sprites on a sprite manager in fresh scenes and checks their timing. Frames advance with
 * time and the manager's speed. Looping sheets wrap while one-shot sheets stop, and the frame
 * events fire. Colour keys are spread over a sheet's length, and a bike's running mode swaps the
 * trail's sheet. Scene.Frames steps 1/60 s per frame, so 9 frames are 0.15 s.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using SpriteSheet = SimpleSprite.SpriteSheet;

public class SpriteTests
{
	// A 2x2 sheet of four frames at 10 frames per second: 0.4 s.
	static SpriteSheet Sheet(string name, bool loop)
	{
		// The sheet has 2 columns and 2 rows, giving four frames at 10 frames a second, so one
		// pass takes 0.4 s and frame n shows from 0.1·n s.
		return new SpriteSheet(name, new Texture2D(64, 64), null, 2, 2, 0, 0, 1, 1, 4, 10, loop, SimpleSprite.SpriteAlphaMode.rgba);
	}

	static Sprite NewSprite(string name, Component parent = null)
	{
		var go = Scene.Object(name, parent);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<Sprite>();
	}

	static SpriteManager Manager()
	{
		// A "Game Camera" is created before the manager is activated.
		new GameObject("Game Camera", typeof(Camera));
		// An AnimationSpeed of 1 makes animation time equal scene time; the first test later
		// halves it.
		var manager = Scene.Add<SpriteManager>("Sprite Manager", null, m => m.AnimationSpeed = 1);
		Scene.Activate(manager);
		return manager;
	}

	[Fact]
	public void FramesAdvanceWithTimeLoopOrStopAndRaiseTheirEvents()
	{
		Scene.New();
		var manager = Manager();
		var looping = NewSprite("coin spin");
		var once = NewSprite("jump");
		Scene.Activate(looping, once);
		looping.SpriteSheet = Sheet("Spin", true);
		once.SpriteSheet = Sheet("Jump", false);
		var changes = new List<int>();
		int last = 0;
		looping.OnFrameChange += (s, i) => changes.Add(i);
		once.OnLastFrame += s => ++last;
		// Each frame is half the texture wide and high, and frame 0 sits at UV (0, 0.5), the top
		// left cell with UV origin at the bottom.
		Assert.Equal(new Vector2(0, 0.5f), looping.m_MatRef.mainTextureOffset);
		Assert.Equal(new Vector2(0.5f, 0.5f), looping.m_MatRef.mainTextureScale);

		Scene.Frames(9);		// 0.15 s
		Assert.Equal(1, looping.CurrentFrame);
		Assert.Equal(new Vector2(0.5f, 0.5f), looping.m_MatRef.mainTextureOffset);
		Scene.Frames(12);		// 0.35 s
		Assert.Equal(3, looping.CurrentFrame);
		// Frame 3 is the bottom right cell, at UV (0.5, 0). By 0.3 s the one-shot sprite reached
		// its last frame and raised OnLastFrame once.
		Assert.Equal(new Vector2(0.5f, 0), looping.m_MatRef.mainTextureOffset);
		Assert.Equal(1, last);
		Assert.True(once.IsLastFrame);
		Scene.Frames(12);		// 0.55 s
		// The looping sprite wrapped from 3 to 0. The one-shot one stays on frame 3 and does not
		// raise OnLastFrame again.
		Assert.Equal(new[] { 1, 2, 3, 0, 1 }, changes);
		Assert.Equal(3, once.CurrentFrame);
		Assert.Equal(1, last);
		Assert.Contains(looping, manager.m_Sprites);

		var renderer = looping.renderer;
		Object.Destroy(looping.gameObject);
		// One frame after the object is destroyed, the manager has dropped the sprite, and the
		// renderer kept from before is disabled.
		Scene.Frames(1);
		Assert.DoesNotContain(looping, manager.m_Sprites);
		Assert.False(renderer.enabled);
		manager.AnimationSpeed = 0.5f;
		once.CurrentFrame = 0;
		// 15 frames are 0.25 s of scene time, halved to 0.125 s of animation, which lands in frame
		// 1.
		Scene.Frames(15);		// 0.125 s at half speed
		Assert.Equal(1, once.CurrentFrame);
	}

	[Fact]
	public void ColourKeysInterpolateOverTheAnimation()
	{
		Scene.New();
		Manager();
		var sprite = NewSprite("smoke");
		var anim = sprite.gameObject.AddComponent<SpriteAnim>();
		// Key times are fractions of the sheet's 0.4 s length: 0 is red, 0.5 is green, and 1 is
		// transparent blue.
		anim.m_colors = new[] {
			new ColorKeyFrame { time = 0, color = new Color(1, 0, 0, 1) },
			new ColorKeyFrame { time = 0.5f, color = new Color(0, 1, 0, 1) },
			new ColorKeyFrame { time = 1, color = new Color(0, 0, 1, 0) } };
		var late = NewSprite("late smoke");
		late.gameObject.AddComponent<SpriteAnim>().m_colors = new[] {
			new ColorKeyFrame { time = 0.5f, color = new Color(1, 0, 0, 1) },
			new ColorKeyFrame { time = 1, color = new Color(0, 0, 1, 1) } };
		Scene.Activate(sprite, late);
		sprite.SpriteSheet = Sheet("Smoke", false);
		late.SpriteSheet = Sheet("Smoke", false);

		// 0.1 s is a quarter of the sheet, halfway between the red and green keys, giving (0.5,
		// 0.5, 0, 1).
		Scene.Frames(6);		// 0.1 s: a quarter of the sheet
		AssertColor(new Color(0.5f, 0.5f, 0, 1), sprite.m_MatRef.color);
		AssertColor(new Color(1, 0, 0, 1), late.m_MatRef.color);		// before its first key
		// 18 frames are 0.3 s, three quarters of the sheet, halfway from green to blue, with alpha
		// falling from 1 to 0.5.
		Scene.Frames(12);		// 0.3 s
		AssertColor(new Color(0, 0.5f, 0.5f, 0.5f), sprite.m_MatRef.color);
		// Past the end of the sheet the colour holds the last key.
		Scene.Frames(30);
		AssertColor(new Color(0, 0, 1, 0), sprite.m_MatRef.color);
	}

	static void AssertColor(Color expected, Color actual)
	{
		// Each channel is compared to three decimal places, allowing for interpolation rounding.
		Assert.Equal(expected.r, actual.r, 3); Assert.Equal(expected.g, actual.g, 3);
		Assert.Equal(expected.b, actual.b, 3); Assert.Equal(expected.a, actual.a, 3);
	}

	[Fact]
	public void TheTrailShowsFlamesInTeleportAndDustOtherwise()
	{
		Scene.New();
		Manager();
		var dust = Sheet("Dust", true); var flames = Sheet("Flammes", true);
		var library = Scene.Add<SpriteLibrary>("FX trail", null, l => l.m_SpriteSheets = new[] { dust, flames });
		var trail = NewSprite("trail", library);
		// The bike gets a Rigidbody and is disabled, so in this test only its RunMode setter acts
		// on the trail.
		var bike = Scene.Add<BikeMove>("Bike", null, b => { b.gameObject.AddComponent<Rigidbody>(); b.enabled = false; });
		Scene.Activate(library, bike);

		bike.RunMode = BikeMove.RunningMode.normal;
		Assert.Same(dust, trail.SpriteSheet);
		Assert.False(bike.Flammes);
		// Teleport mode puts the flames sheet and its texture on the trail and lets the bike pass
		// through collisions; normal mode restores the dust.
		bike.RunMode = BikeMove.RunningMode.teleport;
		Assert.Same(flames, trail.SpriteSheet);
		Assert.Same(flames.TextureRGB, trail.m_MatRef.mainTexture);
		Assert.True(bike.ThroughCollisions);
		bike.RunMode = BikeMove.RunningMode.normal;
		Assert.Same(dust, trail.SpriteSheet);
		Assert.Same(dust.TextureRGB, trail.m_MatRef.mainTexture);
	}
}
