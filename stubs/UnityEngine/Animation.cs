// Stand-in for the Unity engine: legacy Animation with named AnimationStates whose time runs each frame; clips pose nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }
	public enum AnimationBlendMode { Blend = 0 }

	public class AnimationCurve { }

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		// Clips animate no transforms here: adding or removing (null) a curve changes nothing.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { }
	}

	public sealed class AnimationState
	{
		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; wrapMode = clip.wrapMode; }
		public string name { get; set; }
		public AnimationClip clip { get; private set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }

		internal void step(float dt)
		{
			time += speed * dt;
			var mode = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode;
			if (mode == WrapMode.Loop) time = length > 0f ? Mathf.Repeat(time, length) : 0f;
			else if (mode == WrapMode.ClampForever) time = Mathf.Clamp(time, 0f, length);
			else if (time >= length || time < 0f) { enabled = false; time = 0f; }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_states = new List<AnimationState>();
		WrapMode m_wrapMode;

		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set { m_wrapMode = value; foreach (var s in m_states) s.wrapMode = value; }
		}
		public AnimationState this[string name] { get { return m_states.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }

		// The scene adds its clips through it, as Unity's importer would.
		public void AddClip(AnimationClip clip, string newName)
		{
			m_states.RemoveAll(s => s.name == newName);
			m_states.Add(new AnimationState(clip, newName));
		}

		// PlayMode.StopSameLayer: the others stop (and rewind); a state already playing goes on from where it is.
		public bool Play(string animation)
		{
			var state = this[animation];
			if (state == null) return false;
			foreach (var s in m_states) if (s != state) { s.enabled = false; s.time = 0f; }
			if (!state.enabled) state.time = 0f;
			state.enabled = true;
			state.weight = 1f;
			return true;
		}
		// States pose nothing here (clips hold no curves), so sampling has nothing to apply.
		public void Sample() { }

		internal static void Step(float dt)
		{
			foreach (var a in s_live.OfType<Animation>())
				if (a.enabled && a.gameObject.activeInHierarchy)
					foreach (var s in a.m_states) if (s.enabled) s.step(dt);
		}
	}
}
