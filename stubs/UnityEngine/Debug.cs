// Stand-in for the Unity engine: Debug (the log goes to the console), SystemInfo's sensors and QualitySettings' level.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool developerConsoleVisible { get; set; }
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
		public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + (exception == null ? "Null" : exception.ToString())); }
		// No editor to pause and nothing draws gizmos.
		public static void Break() { }
		public static void DebugBreak() { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
	}

	public static class SystemInfo
	{
		public static bool supportsAccelerometer { get; } = true;
		public static bool supportsGyroscope { get; } = true;
	}

	public static class QualitySettings
	{
		static int s_level = 3; // "Good" of Unity 4's six default levels
		public static void DecreaseLevel(bool applyExpensiveChanges = false) { if (s_level > 0) s_level--; }
	}
}
