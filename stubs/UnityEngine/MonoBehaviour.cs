// Stand-in for the Unity engine: MonoBehaviour, its messages found by name, coroutines and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator m_routine;
		internal MonoBehaviour m_owner;
		internal object m_wait;
		internal int m_frame;	// the frame of its last yield: it resumes in a later one, as Unity's do
		internal bool m_done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal static readonly List<MonoBehaviour> s_all = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		internal bool m_awoken, m_started;
		readonly List<KeyValuePair<string, float>> m_invokes = new List<KeyValuePair<string, float>>();

		internal static MethodInfo method(Type type, string name)
		{
			var key = (type, name);
			MethodInfo m;
			if (s_methods.TryGetValue(key, out m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return s_methods[key] = m;
		}

		// Calls a message method by name, whatever its access; a method returning IEnumerator runs as a coroutine.
		internal static bool call(Object target, string name, object arg = null)
		{
			var m = method(target.GetType(), name);
			if (m == null) return false;
			var ps = m.GetParameters();
			object r;
			try { r = m.Invoke(target, ps.Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
			var mb = target as MonoBehaviour;
			if (r is IEnumerator && mb != null) mb.StartCoroutine((IEnumerator)r);
			return true;
		}

		internal void activate()
		{
			if (!m_awoken) { m_awoken = true; call(this, "Awake"); }
			if (m_enabled && !m_destroyed && gameObject.activeInHierarchy) call(this, "OnEnable");
		}
		internal bool running { get { return !m_destroyed && m_awoken && m_enabled && gameObject.activeInHierarchy; } }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)method(GetType(), methodName).Invoke(this, null)); }
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { m_owner = this, m_routine = routine };
			s_coroutines.Add(co);
			step(co);
			return co;
		}
		internal void stop_all()
		{
			foreach (var c in s_coroutines.Where(c => ReferenceEquals(c.m_owner, this))) c.m_done = true;
			m_invokes.Clear();
		}

		// Runs a coroutine until its next yield or its end; at its end, those waiting for it go on at once, as in Unity.
		internal static void step(Coroutine co)
		{
			bool more;
			try { more = co.m_routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (more) { co.m_wait = co.m_routine.Current; co.m_frame = Time.frameCount; return; }
			co.m_done = true;
			foreach (var w in s_coroutines.ToArray()) if (w.m_wait == co && !w.m_done) step(w);
		}
		internal static bool waiting(Coroutine co)
		{
			var y = co.m_wait;
			if (y is Coroutine) return !((Coroutine)y).m_done;
			if (y is WWW) return !((WWW)y).isDone;
			if (y is AsyncOperation) return !((AsyncOperation)y).isDone;
			// Any other yielded value, a WaitForSeconds or WaitForEndOfFrame included, lets the
			// coroutine resume in the next frame here, whereas Unity waits out the time or the
			// frame end.
			return false;
		}
		internal static void run_coroutines()
		{
			foreach (var co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy) { co.m_done = true; continue; }
				if (co.m_frame < Time.frameCount && !waiting(co)) step(co);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		public void Invoke(string methodName, float time) { m_invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time)); }
		public void CancelInvoke(string methodName) { m_invokes.RemoveAll(i => i.Key == methodName); }
		public bool IsInvoking(string methodName) { return m_invokes.Any(i => i.Key == methodName); }
		internal void run_invokes()
		{
			foreach (var i in m_invokes.ToArray())
			{
				if (m_destroyed || Time.time < i.Value || !m_invokes.Contains(i)) continue;
				m_invokes.Remove(i);
				call(this, i.Key);
			}
		}

	}
}
