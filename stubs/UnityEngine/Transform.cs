// Stand-in for the Unity engine: Transform, a real TRS hierarchy with children in order.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Composes local position, rotation and scale up the parent chain for world values, and keeps
	/// each parent's children in insertion order.
	/// </summary>
	public sealed class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		Vector3 to_world(Vector3 p) { p = localRotation * Vector3.Scale(localScale, p) + localPosition; return m_parent == null ? p : m_parent.to_world(p); }
		Vector3 to_local(Vector3 p)
		{
			if (m_parent != null) p = m_parent.to_local(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.to_world(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.to_local(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return m_parent == null ? m : m_parent.localToWorldMatrix * m;
			}
		}

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if (value == m_parent) return;
				var p = position; var r = rotation;
				bool was = gameObject.activeInHierarchy;
				if (m_parent != null) m_parent.m_children.Remove(this);
				m_parent = value;
				if (value != null) value.m_children.Add(this);
				// World scale is not kept here: localScale stays unchanged, unlike Unity, which
				// adjusts it on reparenting.
				position = p; rotation = r;
				if (was != gameObject.activeInHierarchy) gameObject.activation_changed(!was);
			}
		}
		public Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public void DetachChildren() { foreach (var c in m_children.ToArray()) c.parent = null; }
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				t = t.m_children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}
}
