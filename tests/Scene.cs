using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds, in code, just the objects a script looks up, as a scene would: inactive, fields set, then activated.
static class Scene
{
	public static StringWriter Log;		// what the scripts logged since the scene began

	public static void New()
	{
		// Each scene starts an empty log, so text written by one test is never counted against the
		// next.
		Console.SetOut(Log = new StringWriter());
		Engine.Reset();
		PlayGameServices.reset();
		Input.SetMouseButton(0, false);
		Screen.SetResolution(960, 640, true);
		string dir = Path.Combine(Path.GetTempPath(), "bmx-tests", Guid.NewGuid().ToString("N"));	// fresh: process ids come again
		Directory.CreateDirectory(dir);
		Application.SetDevice(dir, SystemLanguage.English);
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
	}

	// The Game and Translate objects with the shipped inspector data (data/*.json), inactive.
	public static Game Game()
	{
		var game = Add<Game>("Game", null, g => JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data/Game.json")), g));
		// Translate is activated at once, while Game stays inactive for the caller to activate.
		Add<Translate>("Translate", null, t => JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data/Translate.json")), t)).gameObject.SetActive(true);
		return game;
	}

	public static GameObject Object(string name, Component parent = null)
	{
		var go = new GameObject(name);
		// A root object starts inactive, so its scripts wake only when activated, after their
		// fields are set. A child follows its parent's active state.
		if (parent == null) go.SetActive(false);
		else go.transform.parent = parent.transform;
		return go;
	}

	public static T Add<T>(string name, Component parent = null, Action<T> init = null) where T : Component
	{
		var c = Object(name, parent).AddComponent<T>();
		if (init != null) init(c);
		return c;
	}

	public static UIRootItem Page(string name) { return Page<UIRootItem>(name); }
	public static T Page<T>(string name) where T : UIRootItem
	{
		// The edition resolution is the same as the screen size set in New.
		return Add<T>(name, null, p => { p.m_editionRez = new Vector2(960, 640); });
	}

	public static T Item<T>(string name, Component parent, float x, float y, float w = 100, float h = 40, bool clickable = true) where T : UIBaseItem
	{
		return Add<T>(name, parent, i => {
			i.m_localCoord = new Vector2(x, y);
			i.m_clickable = clickable;
			var area = i as UIArea;
			if (area != null) { area.m_w = w; area.m_h = h; }
			var image = i as UIImage;
			if (image != null) image.m_image = new Texture2D((int)w, (int)h);
			var text = i as UIText;
			if (text != null) text.m_font = Font();
		});
	}

	// A blank placeholder font: every printable ASCII glyph 10 px wide on a 20 px line.
	public static BitmapFont Font()
	{
		var f = ScriptableObject.CreateInstance<BitmapFont>();
		f.m_lineHeight = 20; f.m_scaleW = 256; f.m_scaleH = 256;
		f.m_chars = new BitmapChar[95];
		for (int i = 0; i < 95; ++i)
			f.m_chars[i] = new BitmapChar { Id = 32 + i, Size = new Vector2(10, 20), XAdvance = 10, Position = new Vector2(i % 16 * 16, i / 16 * 20) };
		f.m_pageTexture = new Texture2D(256, 256);
		return f;
	}

	// UIDialog's message box: three lines in its message area, three buttons with their texts; inactive
	public static UIDialog MessageBox()
	{
		var box = Page<UIDialog>("MessageBox");
		var area = Item<UIArea>("message area", box, 100, 100, 700, 300, false);
		for (int i = 0; i < 3; ++i) Item<UIText>("line " + i, area, 0, 40 * i, clickable: false);
		foreach (var b in new[] { "button left", "button center", "button right" })
			Item<UIText>("button text", Item<UIImage>(b, box, b == "button left" ? 100 : b == "button right" ? 600 : 350, 450), 0, 0, clickable: false);
		return box;
	}

	public static void Activate(params Component[] roots) { foreach (var r in roots) r.gameObject.SetActive(true); }

	public static void Frames(int count) { Engine.RunFrames(count); }

	// UI estimates the frame time from the real time of the frames it sees; many frames run without any UI
	// (an earlier test) throw the estimate off. Runs frames until it is the device's frame time again.
	public static void SettleUI() { Until(() => Math.Abs(UI.DeltaTime / Engine.FrameTime - 1) < 0.01f); }

	// Runs frames until the condition holds, at most max.
	public static void Until(Func<bool> done, int max = 1000)
	{
		// The condition is checked before each frame, so no frame runs if it already holds.
		for (int n = 0; !done() && n < max; ++n) Engine.RunFrame();
		// It is checked once more after the last frame allowed.
		Assert.True(done(), "condition not reached in " + max + " frames");
	}

	// The mouse at a point of the screen in pixels from its top-left corner, held or not, for one frame.
	public static void Mouse(float x, float y, bool held)
	{
		// Input counts y from the bottom, so y 100 on a 640 px screen becomes 540.
		Input.SetMousePosition(new Vector3(x, Screen.height - y, 0));
		Input.SetMouseButton(0, held);
		Engine.RunFrame();
	}

	// A press then a release at a point of the screen, in pixels from its top-left corner.
	public static void Click(Vector2 pos) { Mouse(pos.x, pos.y, true); Mouse(pos.x, pos.y, false); }
	public static void Click(UIBaseItem item) { Click(item.ComputedRect.center); }
}
