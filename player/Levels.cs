using System;
using System.IO;
using UnityEngine;

// The game's scenes, built in code as Unity loads them: objects inactive, fields set, then activated.
public static class Levels
{
	public static readonly Vector2 c_editionRez = new Vector2(960, 640);

	public static void Register()
	{
		Application.SetLevelBuilder(0, SplashLevel);
		Application.SetLevelBuilder(1, MainLevel);
	}

	// level 0: the Game (kept across levels) with Translate and a blank mission sound, and the Splash page whose SplashLoader loads level 1
	public static void SplashLevel()
	{
		Camera();
		var game = Inactive("Game", null);
		var data = game.AddComponent<Game>();
		JsonUtility.FromJsonOverwrite(Data("Game.json"), data);
		data.m_SoundMission.clip = new AudioClip { name = "mission" };		// a blank placeholder: the data holds no sound
		JsonUtility.FromJsonOverwrite(Data("Translate.json"), Inactive("Translate", game).AddComponent<Translate>());

		var splash = Page("Splash");
		splash.gameObject.AddComponent<SplashLoader>();
		var loading = Inactive("loading text", splash.gameObject).AddComponent<UIText>();
		loading.m_font = Font();
		loading.m_localCoord = new Vector2(c_editionRez.x / 2, c_editionRez.y - 80);
		loading.m_hotspot = GUIHorizontalAnchor.Center;

		game.SetActive(true);
		splash.gameObject.SetActive(true);
	}

	// level 1, the main level: a camera and the menu's page, HOME (its items are the menu's own work)
	public static void MainLevel()
	{
		Camera();
		Page("HOME").gameObject.SetActive(true);
	}

	static void Camera()
	{
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
	}

	static GameObject Inactive(string name, GameObject parent)
	{
		var go = new GameObject(name);
		if (parent == null) go.SetActive(false);
		else go.transform.parent = parent.transform;
		return go;
	}

	static UIRootItem Page(string name)
	{
		var page = Inactive(name, null).AddComponent<UIRootItem>();
		page.m_editionRez = c_editionRez;
		return page;
	}

	static string Data(string file)
	{
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file));
	}

	// A blank placeholder font: the printable Latin-1 glyphs, 10 px wide on a 20 px line, on a blank page.
	static BitmapFont Font()
	{
		var font = ScriptableObject.CreateInstance<BitmapFont>();
		font.m_lineHeight = 20; font.m_scaleW = 256; font.m_scaleH = 512;
		var chars = new System.Collections.Generic.List<BitmapChar>();
		for (int c = 32; c < 256; ++c)
			if (c < 127 || c >= 160)
				chars.Add(new BitmapChar { Id = c, Size = new Vector2(10, 20), XAdvance = 10, Position = new Vector2(chars.Count % 16 * 16, chars.Count / 16 * 20) });
		font.m_chars = chars.ToArray();
		font.m_pageTexture = new Texture2D(256, 512);
		return font;
	}
}
