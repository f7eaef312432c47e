// Stand-in for the Unity engine: audio plays no sound; sources keep their settings and every clip started is remembered.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		// Stand-in only: every clip started (Play, PlayClipAtPoint), oldest first; a test may Clear() it.
		public static readonly List<AudioClip> s_played = new List<AudioClip>();
		bool m_playing;
		float m_start;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		// Playing until Stop, or until the clip has run its length (real time: audio ignores timeScale) unless looping; a length of 0 is unknown.
		public bool isPlaying
		{
			get
			{
				return m_playing && clip != null && enabled && gameObject.activeInHierarchy
					&& (loop || clip.length <= 0f || Time.realtimeSinceStartup - m_start < clip.length);
			}
		}

		public void Play()
		{
			if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
			m_playing = true;
			m_start = Time.realtimeSinceStartup;
			s_played.Add(clip);
		}
		public void Stop() { m_playing = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { if (clip != null) s_played.Add(clip); }
	}

	public sealed class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}
}
