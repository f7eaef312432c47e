// Stand-in for the Unity engine: simulated time, Application, and the frame driver (Engine, stand-in only) that the
// player and the tests call to run frames the way the Unity player would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_time, s_deltaTime, s_levelLoadTime;
		internal static bool s_inFixed;
		public static float time { get { return s_inFixed ? fixedTime : s_time; } }
		public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_deltaTime; } }
		public static float fixedDeltaTime = 0.02f;
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Advances by Engine.FrameTime each frame in this stub, not by wall-clock time as in
		/// Unity, so 60 frames at 1/60 s make about 1 second however long they took to run.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale = 1f;
		public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
	}

	public static class Application
	{
		internal static readonly Dictionary<int, Action> s_levels = new Dictionary<int, Action>();
		internal static readonly List<KeyValuePair<int, AsyncOperation>> s_loading = new List<KeyValuePair<int, AsyncOperation>>();
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Until SetDevice is called this is the system's temporary folder, whereas Unity gives a
		/// folder of the application's own.
		/// </summary>
		public static string persistentDataPath { get; private set; } = System.IO.Path.GetTempPath();
		public static SystemLanguage systemLanguage { get; private set; } = SystemLanguage.English;
		public static int loadedLevel { get; private set; }

		// Stand-in only: the device's part and the scenes' builders, set by the host or a test.
		public static void SetDevice(string dataPath, SystemLanguage language) { persistentDataPath = dataPath; systemLanguage = language; }
		public static void SetLevelBuilder(int index, Action build) { s_levels[index] = build; }

		public static AsyncOperation LoadLevelAsync(int index)
		{
			var op = new AsyncOperation();
			s_loading.Add(new KeyValuePair<int, AsyncOperation>(index, op));
			return op;
		}

		// Loading takes some frames: progress climbs to 0.9 as Unity's does, then the level replaces the current one.
		internal static void advance_loading()
		{
			foreach (var l in s_loading.ToArray())
			{
				if (l.Value.progress < 0.9f) { l.Value.progress = Mathf.Min(0.9f, l.Value.progress + 0.1f); continue; }
				s_loading.Remove(l);
				foreach (var o in Object.s_live.OfType<GameObject>().Where(g => g.transform.m_parent == null && !Object.s_dontDestroy.Contains(g)).ToArray())
					o.destroy_now();
				loadedLevel = l.Key;
				Time.s_levelLoadTime = Time.s_time;
				Action build;
				if (s_levels.TryGetValue(l.Key, out build)) build();
				foreach (var mb in MonoBehaviour.s_all.ToArray()) if (mb.running) MonoBehaviour.call(mb, "OnLevelWasLoaded", l.Key);
				l.Value.progress = 1f;
				l.Value.isDone = true;
			}
		}
	}

	public static class Engine
	{
		public static float FrameTime = 1f / 60f;

		// Runs one frame, in the order the Unity player runs them.
		public static void RunFrame()
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += FrameTime;
			Time.s_deltaTime = FrameTime * Time.timeScale;
			Time.s_time += Time.s_deltaTime;
			Input.NewFrame();
			start_new();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.s_time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.s_inFixed = true;
				send("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Time.s_inFixed = false;
			}
			send("Update");
			foreach (var mb in MonoBehaviour.s_all.ToArray()) mb.run_invokes();
			MonoBehaviour.run_coroutines();
			Animation.Step(Time.deltaTime);
			send("LateUpdate");
			// OnGUI runs once a frame with a single Repaint event in this stub, whereas Unity also
			// calls it for a Layout event and for each input event, so several times a frame.
			Event.current = new Event() { type = EventType.Repaint };
			send("OnGUI");
			Event.current = null;
			Application.advance_loading();
			foreach (var d in Object.s_toDestroy.ToArray())
				if (d.Value <= Time.s_time) { Object.s_toDestroy.Remove(d); d.Key.destroy_now(); }
		}

		public static void RunFrames(int count) { for (int i = 0; i < count; ++i) RunFrame(); }

		// Stand-in only: an empty scene again; the clock is never turned back.
		public static void Reset()
		{
			foreach (var o in Object.s_live.OfType<GameObject>().Where(g => g.transform.m_parent == null).ToArray()) o.destroy_now();
			foreach (var o in Object.s_live.ToArray()) o.destroy_now();
			Object.s_toDestroy.Clear();
			MonoBehaviour.s_coroutines.Clear();
			Application.s_loading.Clear();
			Application.s_levels.Clear();
			Resources.s_assets.Clear();
			Time.timeScale = 1f;
			Time.s_levelLoadTime = Time.s_time;
			Physics.gravity = new Vector3(0, -9.81f, 0);
			AudioSource.s_played.Clear();
		}

		static void start_new()
		{
			foreach (var mb in MonoBehaviour.s_all.ToArray())
				if (!mb.m_started && mb.running) { mb.m_started = true; MonoBehaviour.call(mb, "Start"); }
		}
		static void send(string message)
		{
			foreach (var mb in MonoBehaviour.s_all.ToArray())
				if (mb.m_started && mb.running) MonoBehaviour.call(mb, message);
		}
	}
}

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
		Vietnamese, Unknown
	}
}
