// Stand-in for the Unity engine: GameObject, Component and Behaviour, with activation and the life cycle it drives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		Transform m_transform;
		/// <summary>
		/// Any string is kept as the tag in this stub, whereas Unity throws when the tag is not
		/// defined in its tag list.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is kept in this stub, whereas Unity accepts only layers 0 to 31 and logs an
		/// error for others.
		/// </summary>
		public int layer;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_transform = (Transform)add_component(typeof(Transform), false);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get { return !m_destroyed && m_activeSelf && (transform.m_parent == null || transform.m_parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == m_activeSelf) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (was != activeInHierarchy) activation_changed(!was);
		}

		internal void activation_changed(bool active)
		{
			foreach (var c in m_components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				if (active) mb.activate();
				else { if (mb.m_enabled) MonoBehaviour.call(mb, "OnDisable"); mb.stop_all(); }
			}
			foreach (Transform child in transform.m_children.ToArray())
				if (child.gameObject.m_activeSelf) child.gameObject.activation_changed(active);
		}

		/// <summary>
		/// The type is not checked in this stub, so a second Transform, for one, is added, whereas
		/// Unity refuses it.
		/// </summary>
		public Component AddComponent(Type type) { return add_component(type, true); }
		public T AddComponent<T>() where T : Component { return (T)add_component(typeof(T), true); }
		internal Component add_component(Type type, bool activate)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			var mb = c as MonoBehaviour;
			if (mb != null) { MonoBehaviour.s_all.Add(mb); if (activate && activeInHierarchy) mb.activate(); }
			return c;
		}

		public T GetComponent<T>() { return m_components.OfType<T>().FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			collect(list, includeInactive);
			return list.ToArray();
		}
		void collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(m_components.OfType<T>());
			foreach (var child in transform.m_children) child.gameObject.collect(list, includeInactive);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			send(m_components.OfType<MonoBehaviour>().ToArray(), methodName, value, options);
		}
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			send(GetComponentsInChildren<MonoBehaviour>(), methodName, parameter, options);
		}
		static void send(MonoBehaviour[] receivers, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var mb in receivers) received |= MonoBehaviour.call(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public static GameObject Find(string name)
		{
			var parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var o in s_live.OfType<GameObject>())
			{
				if (!o.activeInHierarchy || o.name != parts[0]) continue;
				if (name.StartsWith("/") && o.transform.m_parent != null) continue;
				var t = o.transform;
				for (int i = 1; i < parts.Length && t != null; ++i) t = t.Find(parts[i]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		internal override void destroy_now()
		{
			if (m_destroyed) return;
			foreach (var child in transform.m_children.ToArray()) child.gameObject.destroy_now();
			bool active = activeInHierarchy;
			// as Unity: every script gets OnDisable, then OnDestroy, while all the components are still there
			var mbs = m_components.OfType<MonoBehaviour>().ToArray();
			foreach (var mb in mbs) if (active && mb.m_enabled) MonoBehaviour.call(mb, "OnDisable");
			foreach (var mb in mbs) if (mb.m_awoken) MonoBehaviour.call(mb, "OnDestroy");
			foreach (var c in m_components.ToArray()) c.destroy_component();
			if (transform.m_parent != null) transform.m_parent.m_children.Remove(transform);
			s_dontDestroy.Remove(this);
			base.destroy_now();
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }

		internal override void destroy_now()
		{
			if (m_destroyed) return;
			// Destroying a Transform destroys its whole GameObject in this stub, whereas Unity
			// does not allow destroying a Transform and logs an error instead.
			if (this is Transform) { m_gameObject.destroy_now(); return; }
			var mb = this as MonoBehaviour;
			if (mb != null && mb.m_enabled && m_gameObject.activeInHierarchy) MonoBehaviour.call(mb, "OnDisable");
			if (mb != null && mb.m_awoken) MonoBehaviour.call(mb, "OnDestroy");
			destroy_component();
		}
		// Removes the component once its messages are sent.
		internal void destroy_component()
		{
			var mb = this as MonoBehaviour;
			if (mb != null) { mb.stop_all(); MonoBehaviour.s_all.Remove(mb); }
			m_gameObject.m_components.Remove(this);
			base.destroy_now();
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (value == m_enabled) return;
				m_enabled = value;
				var mb = this as MonoBehaviour;
				if (mb != null && mb.m_awoken && gameObject.activeInHierarchy) MonoBehaviour.call(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}
}
