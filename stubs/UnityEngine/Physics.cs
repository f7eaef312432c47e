// Stand-in for the Unity engine: plain rigid body physics without collision detection (callers send OnCollision*/OnTrigger*
// with a Collision or Collider they made), the layer collision matrix and the layer names.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
	}

	public class Rigidbody : Component
	{
		// PhysX's defaults: a body sleeps after 0.4 s under both thresholds; angular speed is capped at 7 rad/s.
		// Without colliders the inertia is taken as the mass (radius of gyration 1).
		const float k_wakeTime = 0.4f, k_maxAngularVelocity = 7f;
		Vector3 m_velocity, m_angularVelocity;
		bool m_sleeping;
		float m_wake = k_wakeTime;

		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		public float sleepVelocity = 0.15f;
		public float sleepAngularVelocity = 0.14f;

		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; WakeUp(); } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; WakeUp(); } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// The velocity changes at once, even for ForceMode.Force, whereas Unity accumulates
			// forces and applies them during the next physics step.
			m_velocity += change(force, mode);
			WakeUp();
		}
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(rotation * force, mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			m_angularVelocity += change(torque, mode);
			WakeUp();
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(rotation * torque, mode); }
		Vector3 change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}

		/// <summary>
		/// MovePosition and MoveRotation set the transform at once here, whereas in Unity the body
		/// moves during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return m_velocity + Vector3.Cross(m_angularVelocity, worldPoint - transform.position); }

		public bool IsSleeping() { return m_sleeping; }
		public void Sleep() { m_sleeping = true; m_velocity = m_angularVelocity = Vector3.zero; }
		public void WakeUp() { m_sleeping = false; m_wake = k_wakeTime; }

		internal void step(float dt)
		{
			if (m_sleeping) return;
			if (useGravity) m_velocity += Physics.gravity * dt;
			m_velocity *= Mathf.Clamp01(1f - drag * dt);
			m_angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			if (m_angularVelocity.magnitude > k_maxAngularVelocity) m_angularVelocity = m_angularVelocity.normalized * k_maxAngularVelocity;
			var c = constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) m_velocity.x = 0f;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) m_velocity.y = 0f;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) m_velocity.z = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationX) != 0) m_angularVelocity.x = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationY) != 0) m_angularVelocity.y = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) m_angularVelocity.z = 0f;
			transform.position += m_velocity * dt;
			float w = m_angularVelocity.magnitude;
			if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_angularVelocity / w) * transform.rotation;
			if (m_velocity.magnitude >= sleepVelocity || w >= sleepAngularVelocity) m_wake = k_wakeTime;
			else if ((m_wake -= dt) <= 0f) Sleep();
		}
	}

	public static class Physics
	{
		static readonly bool[,] s_ignore = new bool[32, 32];
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			check(layer1, layer2);
			s_ignore[layer1, layer2] = s_ignore[layer2, layer1] = ignore;
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { check(layer1, layer2); return s_ignore[layer1, layer2]; }
		static void check(int layer1, int layer2)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) throw new ArgumentException("layer numbers must be between 0 and 31");
		}

		internal static void Simulate(float dt)
		{
			foreach (var b in Object.s_live.OfType<Rigidbody>())
				if (b.gameObject.activeInHierarchy) b.step(dt);
		}
	}

	/// <summary>
	/// Collider has no shape, bounds, isTrigger or enabled flag in this stub, unlike Unity's.
	/// </summary>
	public class Collider : Component { }

	public struct ContactPoint
	{
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}

	// Made by the caller that reports a contact (no collision detection here).
	public class Collision
	{
		public ContactPoint[] contacts { get; set; }
	}

	public struct LayerMask
	{
		// Unity's built-in layers; a name the project uses gets the next free user layer (8..31), as its tag manager would.
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water" };
		static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>();
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = Array.IndexOf(s_names, layerName);
			if (i >= 0) return i;
			if (!s_layers.TryGetValue(layerName, out i))
			{
				if (s_layers.Count >= 24) return -1;
				s_layers[layerName] = i = 8 + s_layers.Count;
			}
			return i;
		}
	}
}
