// Stand-in for the Unity engine: Object with Unity's "fake null", destruction, search, instantiation, and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal static readonly List<Object> s_live = new List<Object>();
		internal static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly HashSet<Object> s_dontDestroy = new HashSet<Object>();
		internal bool m_destroyed;
		string m_name = "";

		public Object() { s_live.Add(this); }

		public virtual string name { get { return m_name; } set { m_name = value; } }
		/// <summary>
		/// GetInstanceID here returns the runtime's identity hash code, which need not be unique
		/// across objects, unlike Unity's instance IDs.
		/// </summary>
		public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return GetInstanceID(); }

		static bool is_null(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (is_null(a) || is_null(b)) return is_null(a) && is_null(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !is_null(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!is_null(obj)) s_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj) { if (!is_null(obj)) obj.destroy_now(); }
		public static void DontDestroyOnLoad(Object obj)
		{
			var go = game_object(obj);
			s_dontDestroy.Add(ReferenceEquals(go, null) ? obj : go.transform.root.gameObject);
		}
		// The GameObject of a GameObject or a Component, else null.
		static GameObject game_object(Object o) { var c = o as Component; return c != null ? c.gameObject : o as GameObject; }

		internal virtual void destroy_now() { m_destroyed = true; s_live.Remove(this); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			return s_live.Where(o => type.IsInstanceOfType(o) && is_active(o)).ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		static bool is_active(Object o) { var go = game_object(o); return ReferenceEquals(go, null) || go.activeInHierarchy; }

		public static Object Instantiate(Object original)
		{
			var c = original as Component;
			var go = game_object(original);
			if (go == null) { var copy = (Object)Activator.CreateInstance(original.GetType(), true); copy_fields(original, copy, null); copy.name = original.name + "(Clone)"; return copy; }
			var map = new Dictionary<Object, Object>();
			var clone = clone_tree(go, null, map);
			foreach (var kv in map) if (kv.Key is Component && !(kv.Key is Transform)) copy_fields(kv.Key, kv.Value, map);
			clone.name = go.name + "(Clone)";
			clone.m_activeSelf = go.activeSelf;
			if (clone.activeSelf) clone.activation_changed(true);
			return c != null ? map[c] : clone;
		}

		static GameObject clone_tree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name);
			dst.m_activeSelf = parent == null ? false : src.activeSelf;
			dst.tag = src.tag; dst.layer = src.layer;
			map[src] = dst; map[src.transform] = dst.transform;
			dst.transform.m_parent = parent;
			if (parent != null) parent.m_children.Add(dst.transform);
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (var comp in src.m_components)
				if (!(comp is Transform)) map[comp] = dst.add_component(comp.GetType(), false);
			foreach (Transform child in src.transform) clone_tree(child.gameObject, dst.transform, map);
			return dst;
		}

		static readonly HashSet<Type> s_coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };
		static void copy_fields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			for (var t = src.GetType(); t != null && !s_coreTypes.Contains(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(dst, remap(f.GetValue(src), map));
			var b = src as Behaviour;
			if (b != null) ((Behaviour)dst).m_enabled = b.m_enabled;
		}
		static object remap(object v, Dictionary<Object, Object> map)
		{
			if (map == null) return v;
			var o = v as Object; Object m;
			if (o != null && map.TryGetValue(o, out m)) return m;
			var arr = v as Array;
			if (arr != null && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
			{
				var copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; ++i) copy.SetValue(remap(copy.GetValue(i), map), i);
				return copy;
			}
			return v;
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			MonoBehaviour.call(o, "Awake"); MonoBehaviour.call(o, "OnEnable");
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public static class Resources
	{
		// Stand-in only: the host registers here what a Resources folder would hold.
		public static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
		public static Object Load(string path) { Object o; return s_assets.TryGetValue(path, out o) ? o : null; }
		public static Object[] FindObjectsOfTypeAll(Type type) { return Object.s_live.Where(o => type.IsInstanceOfType(o)).ToArray(); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public int priority { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
	/// <summary>
	/// RangeAttribute drops its min and max here, whereas Unity's keeps them as readonly fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
