using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

// The Unity player's part: the device, level 0, then frames until level 1 is loaded, printing what the player would see.
static class Program
{
	const int c_max_frames = 60 * 60;

	static int Main(string[] args)
	{
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BmxRideRun");
		SystemLanguage language = os_language();
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;	// numbers print alike everywhere; the language is the device's
		for (int i = 0; i < args.Length; i += 2) {
			SystemLanguage l;
			if (args[i] == "--data" && i + 1 < args.Length) data = Path.GetFullPath(args[i + 1]);
			else if (args[i] == "--lang" && i + 1 < args.Length && Enum.TryParse(args[i + 1], true, out l)) language = l;
			else {
				Console.Error.WriteLine("usage: player [--data DIR] [--lang English|French|...]");
				return 2;
			}
		}
		Directory.CreateDirectory(data);
		Screen.SetResolution((int)Levels.c_editionRez.x, (int)Levels.c_editionRez.y, true);
		Application.SetDevice(data, language);
		Console.WriteLine("screen {0}x{1}, language {2}, data {3}", Screen.width, Screen.height, language, data);

		UnityEngine.Object.DontDestroyOnLoad(new GameObject("Console Screen", typeof(ConsoleScreen)));
		Levels.Register();
		Levels.SplashLevel();
		for (int frame = 0; Application.loadedLevel != 1; ++frame) {
			if (frame == c_max_frames) {
				Console.Error.WriteLine("level 1 was not loaded after {0} frames", frame);
				return 1;
			}
			Engine.RunFrame();
		}
		Engine.RunFrames(10);
		Console.WriteLine("account files: {0}", string.Join(", ", Directory.GetFiles(data).Select(Path.GetFileName)));
		return 0;
	}

	// the OS language by its English name ("French (France)" gives French), else English
	static SystemLanguage os_language()
	{
		SystemLanguage l;
		string name = CultureInfo.CurrentUICulture.EnglishName.Split(' ', '(')[0];
		return Enum.TryParse(name, out l) ? l : SystemLanguage.English;
	}
}

// The player's screen on the console: the page in focus and its texts as each frame draws them, printed when they change.
class ConsoleScreen : MonoBehaviour
{
	string m_shown;

	void OnGUI()
	{
		UIRootItem page = FindObjectsOfType<UIRootItem>().FirstOrDefault(p => p.HasFocus);
		if (page == null)
			return;
		string texts = string.Join(" | ", page.GetComponentsInChildren<UIText>().Select(t => t.m_text).Where(t => !string.IsNullOrEmpty(t)));
		string shown = "[" + page.name + "] " + texts;
		if (shown != m_shown)
			Console.WriteLine("{0,6:0.00}s  {1}", Time.time, shown);
		m_shown = shown;
	}

	void OnLevelWasLoaded(int level)
	{
		Console.WriteLine("{0,6:0.00}s  level {1} was loaded", Time.time, level);
	}
}
