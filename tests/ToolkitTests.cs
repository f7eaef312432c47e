/*
 * Builds UI items in fresh scenes and checks how the toolkit lays them out and reacts to input.
 * Text is placed glyph by glyph from its bitmap font, then batched with images into meshes that
 * are reused or grown as content changes. Anchored items are placed for several resolutions.
 * Clicks reach the topmost visible clickable item. Drags move a clipped sliding panel and a knob
 * within their bounds, and an indicator follows the panel. A UI image steps through sprite cells,
 * and only the first UISounds stays as the instance that plays clips.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ToolkitTests
{
	static Mesh LastMesh(int vertices)
	{
		// Takes the last mesh with the given vertex count in the order FindObjectsOfTypeAll
		// returns. Four vertices is the image quad; 12, 20 and so on are text batches of four per
		// glyph.
		return Resources.FindObjectsOfTypeAll(typeof(Mesh)).Cast<Mesh>().Last(m => m.vertices.Length == vertices);
	}

	[Fact]
	public void TextLaysOutWithItsFontAndTheCacheMeshesImagesAndTexts()
	{
		Scene.New();
		var page = Scene.Page("HOME");
		var text = Scene.Item<UIText>("score", page, 100, 50, clickable: false);
		// The character table starts at the space, code 32, so 'W' - 32 indexes W.
		text.m_font.m_chars['W' - 32].XAdvance = 15;
		text.m_font.m_chars['W' - 32].Size = new Vector2(15, 20);
		text.m_font.m_kernings = new[] { new BitmapCharKerning { FirstChar = 'A', SecondChar = 'V', Amount = -3 } };
		text.m_textHeight = 40;
		// The accented letter is not kept in m_text, as the first check below expects, so three
		// glyphs are laid out.
		text.m_text = "AV\u00e9W";
		var image = Scene.Item<UIImage>("coin", page, 300, 50, 64, 32);
		var bare = Scene.Item<UIText>("no font", page, 100, 150, clickable: false);
		bare.m_font = null;
		bare.m_text = "AV";
		Scene.Activate(page);
		Scene.Frames(2);
		Assert.DoesNotContain("Exception", Scene.Log.ToString());

		Assert.Equal("AVW", text.m_text);
		Assert.Equal(new Vector2(64, 40), text.LocalSize);
		Assert.Equal(new Rect(100, 50, 64, 40), text.ComputedRect);
		// A text height of 40 draws the 20-high glyphs at scale 2. A starts at 100, and V follows
		// at 100 + (10 − 3)·2 = 114 after the −3 kerning. W follows at 114 + 10·2 = 134 and is
		// 15·2 = 30 wide, so the width is 164 − 100 = 64.
		Assert.Equal(new[] { 100f, 114f, 134f }, text.m_bitmap_string_display.pos.Select(r => r.x));
		Assert.Equal(new[] { 20f, 20f, 30f }, text.m_bitmap_string_display.pos.Select(r => r.width));
		Assert.Equal(3, text.m_patch.m_count);
		Assert.Equal(1, image.m_patch.m_count);
		// Vertices run bottom left, top left, top right, bottom right, so the 64×32 image spans
		// 300–364 and 50–82.
		Assert.Equal(new Vector3[] { new Vector3(300, 50, 0), new Vector3(300, 82, 0), new Vector3(364, 82, 0), new Vector3(364, 50, 0) }, LastMesh(4).vertices);
		// Vertex 10 is the top right of the third quad: W's right edge at 164 and the top at 50 +
		// 40.
		Assert.Equal(new Vector3(164, 90, 0), LastMesh(12).vertices[10]);

		image.m_localCoord = new Vector2(320, 60);
		text.m_text = "AV";
		Scene.Frames(1);
		// The moved image rewrites its quad in place.
		Assert.Equal(new Vector3(320, 60, 0), LastMesh(4).vertices[0]);
		// The two-glyph text keeps its 12-vertex mesh: V's top right is at 134, and the third quad
		// is zeroed.
		Assert.Equal(new Vector3(134, 90, 0), LastMesh(12).vertices[6]);
		Assert.Equal(Vector3.zero, LastMesh(12).vertices[10]);
		text.m_text = "AVWAV";
		bare.m_text = "AVW";
		Scene.Frames(1);
		Assert.DoesNotContain("Exception", Scene.Log.ToString());
		Assert.Equal(5, text.m_patch.m_count);
		// Five glyphs need a new 20-vertex mesh. The fifth glyph is V, at 164 (A after W) + (10 −
		// 3)·2 = 178.
		Assert.Equal(new Vector3(178, 50, 0), LastMesh(20).vertices[16]);
	}

	[Fact]
	public void AnchoredItemsKeepTheirPlaceAndScaleWhenTheScreenChanges()
	{
		Scene.New();
		var page = Scene.Page("HOME");
		var left = Scene.Item<UIArea>("left", page, 0, 0);
		var center = Scene.Item<UIArea>("center", page, 430, 300);
		center.m_anchorHor = GUIHorizontalAnchor.Center; center.m_anchorVer = GUIVerticalAnchor.Center;
		var corner = Scene.Item<UIArea>("corner", page, 860, 600);
		corner.m_anchorHor = GUIHorizontalAnchor.Right; corner.m_anchorVer = GUIVerticalAnchor.Bottom;
		var inner = Scene.Item<UIArea>("inner", corner, 10, 5, 20, 20);
		var other = Scene.Page("options");
		Scene.Activate(page, other);
		UI.GoPage("HOME");
		Scene.Frames(2);
		// Items default to 100×40, so the corner item ends at the 960×640 design edge.
		Assert.Equal(new Rect(860, 600, 100, 40), corner.ComputedRect);
		Assert.Equal(new Rect(870, 605, 20, 20), inner.ComputedRect);

		Screen.SetResolution(1136, 640, true);
		// Going to another page and back makes the home page lay its items out again for the new
		// resolution.
		UI.GoPage("options"); Scene.Frames(1);
		UI.GoPage("HOME"); Scene.Frames(1);
		Assert.Equal(new Rect(0, 0, 100, 40), left.ComputedRect);
		// At 1136 wide there are 176 extra pixels. The centre item moves by half, 430 + 88 = 518,
		// and the right-anchored one by all of it, 860 + 176 = 1036. The child keeps its offset
		// from its parent.
		Assert.Equal(new Rect(518, 300, 100, 40), center.ComputedRect);
		Assert.Equal(new Rect(1036, 600, 100, 40), corner.ComputedRect);
		Assert.Equal(new Rect(1046, 605, 20, 20), inner.ComputedRect);

		Screen.SetResolution(480, 320, true);
		UI.GoPage("options"); Scene.Frames(1);
		UI.GoPage("HOME"); Scene.Frames(1);
		// At 480×320 the screen is half the design size, so every rect is halved, including the
		// child's 10, 5 offset.
		Assert.Equal(2f, GUITransformer.ScaleFromScreen);
		Assert.Equal(new Rect(0, 0, 50, 20), left.ComputedRect);
		Assert.Equal(new Rect(215, 150, 50, 20), center.ComputedRect);
		Assert.Equal(new Rect(430, 300, 50, 20), corner.ComputedRect);
		Assert.Equal(new Rect(435, 302.5f, 10, 10), inner.ComputedRect);
		// A click at the item's scaled centre is released on that item.
		Scene.Click(corner.ComputedRect.center);
		Assert.Equal(new UIBaseItem[] { corner }, page.m_released);
	}

	[Fact]
	public void TheTopmostVisibleClickableItemIsHit()
	{
		Scene.New();
		var page = Scene.Page("HOME");
		var back = Scene.Item<UIArea>("back", page, 100, 100, 400, 300);
		// Items default to 100×40, so this item covers 150–250 by 150–190, inside the back area.
		var over = Scene.Item<UIArea>("over", page, 150, 150);
		// Sorting id 1 puts this item above back, while ordering depth 1 below leaves the other
		// item under it, so back is hit there.
		over.m_SortingId = 1;
		var under = Scene.Item<UIArea>("under", page, 300, 150);
		under.m_OrderingDepth = 1;
		var child = Scene.Item<UIArea>("child", back, 0, 250);
		// A non-clickable item is passed through to back; so is the disabled item despite its
		// higher sorting id.
		var label = Scene.Item<UIArea>("label", back, 200, 250, clickable: false);
		var hidden = Scene.Item<UIArea>("hidden", page, 150, 300);
		hidden.m_SortingId = 2;
		var clip = Scene.Item<UIClippedArea>("clip", page, 600, 100, 100, 100, false);
		// The child spans 180–280 in y, but the clip area ends at 200, so only points above that
		// hit it.
		var clipped = Scene.Item<UIArea>("clipped", clip, 0, 80, 100, 100);
		Scene.Activate(page);
		hidden.enabled = false;
		Scene.Frames(2);

		Assert.Same(over, page.find_under_pos(new Vector2(200, 170)));
		Assert.Same(back, page.find_under_pos(new Vector2(350, 170)));
		Assert.Same(child, page.find_under_pos(new Vector2(150, 370)));
		Assert.Same(back, page.find_under_pos(new Vector2(350, 370)));
		Assert.Same(back, page.find_under_pos(new Vector2(200, 320)));
		Assert.Same(clipped, page.find_under_pos(new Vector2(650, 190)));
		Assert.Null(page.find_under_pos(new Vector2(650, 250)));
		Assert.Null(page.find_under_pos(new Vector2(50, 50)));
	}

	[Fact]
	public void DragsStayWithinBoundsTheSpringSettlesOnACellAndTheIndicatorFollows()
	{
		Scene.New();
		// At 480×320 each screen pixel is two design pixels.
		Screen.SetResolution(480, 320, true);
		var page = Scene.Page("shop page");
		var clip = Scene.Item<UIClippedArea>("list clip", page, 100, 100, 400, 100, false);
		var list = Scene.Item<UISlidingPanel>("list", clip, 0, 0, 1200, 100, false);
		// Six 200-wide cells make a 1200-wide list behind a 400-wide clip, so the list can slide
		// from 0 to −800.
		for (int i = 0; i < 6; ++i) Scene.Item<UIArea>("cell " + i, list, 200 * i, 0, 200, 100);
		// The bar's 410 width less the bullet's 10 leaves 400 of travel for 800 of list travel, so
		// the bullet moves at half the list's rate.
		var bar = Scene.Item<UIArea>("scroll bar", page, 100, 220, 410, 10, false);
		var bullet = Scene.Item<UIArea>("bullet", bar, 0, 0, 10, 10, false);
		var indicator = bar.gameObject.AddComponent<UIIndicator>();
		indicator.m_Clipper = clip; indicator.m_Slider = list;
		var track = Scene.Item<UIArea>("slider track", page, 100, 300, 400, 40, false);
		var knob = Scene.Item<UIDnDArea>("slider knob", track, 0, 0, 40, 40);
		Scene.Activate(page);
		UI.GoPage("shop page");
		Scene.SettleUI();

		Scene.Mouse(200, 75, true);						// on cell 1, then a drag of 125 screen pixels (250 design) to the left
		for (int i = 1; i <= 5; ++i) Scene.Mouse(200 - 25 * i, 75, true);
		Assert.Equal(-250, list.m_localCoord.x);
		for (int i = 0; i < 10; ++i) Scene.Mouse(75, 75, true);
		// Releasing after a drag releases no item, so no cell is clicked.
		Scene.Mouse(75, 75, false);
		Assert.Empty(page.m_released);
		Scene.Frames(240);							// cell 1 at the left edge: within the few pixels the rounding stops the spring
		float settled = list.m_localCoord.x;
		// −200 is cell 1 at the left edge; the spring may stop up to 8 short of it.
		Assert.InRange(settled, -208, -192);
		Scene.Frames(30);
		Assert.Equal(new Vector2(settled, 0), list.m_localCoord);
		Assert.Equal(-settled / 2, bullet.m_localCoord.x, 0.5);

		Scene.Mouse(150, 75, true);
		// 150 screen pixels to the right would give +100, but the list is held at 0.
		for (int i = 1; i <= 6; ++i) Scene.Mouse(150 + 25 * i, 75, true);
		Assert.Equal(0, list.m_localCoord.x);
		// The jump to −300 is −450 screen pixels, that is −900 design, which is held at −800.
		Scene.Mouse(-300, 75, true);
		Assert.Equal(-800, list.m_localCoord.x);
		Scene.Mouse(-300, 75, false);
		Scene.Frames(240);
		Assert.Equal(new Vector2(-800, 0), list.m_localCoord);
		Assert.Equal(new Vector2(400, 0), bullet.m_localCoord);

		Scene.Mouse(55, 160, true);
		Scene.Mouse(65, 160, true);
		Scene.Mouse(355, 160, true);
		// The knob starts at design x 110. Moving to screen 355 (design 710) would add 600, but it
		// stops at 400 − 40 = 360, the end of the track.
		Assert.Equal(new Vector2(360, 0), knob.m_localCoord);
		Assert.Equal(1f, knob.RatioH);
		// The knob is as tall as its track, so it has no vertical travel.
		Assert.Equal(0f, knob.RatioVector.y);		// as tall as its track
		Scene.Mouse(-45, 160, true);
		Assert.Equal(new Vector2(0, 0), knob.m_localCoord);
		Scene.Mouse(145, 160, true);
		Scene.Mouse(145, 160, false);
		Scene.Frames(2);
		// Screen 145 is design 290, 180 past the press point, half of 360. The knob keeps that
		// place after release.
		Assert.Equal(new Vector2(180, 0), knob.m_localCoord);
		Assert.Equal(0.5f, knob.RatioH);
	}

	[Fact]
	public void SpriteAnimationStepsAtItsRateAndSoundsPlayTheClipAsked()
	{
		Scene.New();
		var page = Scene.Page("HOME");
		var image = Scene.Item<UIImage>("loading wheel", page, 100, 100, 256, 128);
		image.m_imageRect = new Rect(0, 64, 64, 64);
		var anim = image.gameObject.AddComponent<UISpriteAnim>();
		// The sheet has 4 columns and 2 rows of 64×64 cells, 8 sprites at 10 a second, so one
		// cycle takes 0.8 s.
		anim.w = 64; anim.h = 64; anim.columns = 4; anim.rows = 2; anim.sprites = 8; anim.fps = 10;
		var clic = new AudioClip(); var money = new AudioClip();
		var sounds = Scene.Add<UISounds>("UISounds", null, s => {
			s.gameObject.AddComponent<AudioSource>();
			s.m_clic = new UserSound { clip = clic, volume = 1 };
			s.m_money = new UserSound { clip = money, volume = 0.5f };
		});
		// The second UISounds is destroyed once activated, which leaves the first as the instance.
		var copy = Scene.Add<UISounds>("UISounds copy");
		Scene.SettleUI();
		float start = UI.CurrentTime;
		Scene.Activate(page, sounds, copy);

		Scene.Until(() => image.m_imageRect.x == 64);				// 10 frames a second, in UI time
		Assert.InRange(UI.CurrentTime - start, 0.09f, 0.12f);
		Assert.Equal(new Rect(64, 64, 64, 64), image.m_imageRect);
		// The UV rect is the cell divided by the 256×128 image: 64/256 = 0.25 and 64/128 = 0.5.
		Assert.Equal(new Rect(0.25f, 0.5f, 0.25f, 0.5f), image.UVRect);
		Scene.Until(() => image.m_imageRect.y == 0);				// the fifth sprite, on the second row
		Assert.InRange(UI.CurrentTime - start, 0.39f, 0.42f);
		Assert.Equal(new Rect(0, 0, 64, 64), image.m_imageRect);
		Scene.Until(() => image.m_imageRect.y == 64);				// back to the first
		Assert.InRange(UI.CurrentTime - start, 0.79f, 0.82f);
		Assert.Equal(new Rect(0, 64, 64, 64), image.m_imageRect);
		// The image's size follows its 64×64 cell rather than the 256×128 it was created with.
		Assert.Equal(new Vector2(64, 64), image.LocalSize);

		Assert.Same(sounds, UISounds.Instance);
		Assert.True(copy == null);
		UISounds.Instance.play(UISounds.Snd.money);
		// No fail clip is set, so only the money clip is played, at its own volume of 0.5.
		UISounds.Instance.play(UISounds.Snd.fail);
		Assert.Equal(new[] { money }, AudioSource.s_played);
		Assert.Equal(0.5f, sounds.audio.volume);
	}
}
