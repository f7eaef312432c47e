// Stand-in for the Unity engine: audio plays no sound; sources keep their settings and every clip started is remembered.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		// Stand-in only: every clip started (Play, PlayClipAtPoint), oldest first; a test may Clear() it.
		public static readonly List<AudioClip> s_played = new List<AudioClip>();

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;

		public void Play()
		{
			if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
			s_played.Add(clip);
		}
		// No sound plays here, so there is nothing to stop.
		public void Stop() { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { if (clip != null) s_played.Add(clip); }
	}

	public sealed class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}
}
