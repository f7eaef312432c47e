// Stand-in for the Unity engine: Input (mouse, keys, accelerometer, gyro; the device has no touches) and Screen, fed by the host or a test.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Space = 32 }
	public enum TouchPhase { Began, Moved, Ended }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public struct AccelerationEvent
	{
		public AccelerationEvent(Vector3 acceleration, float deltaTime) { this.acceleration = acceleration; this.deltaTime = deltaTime; }
		public Vector3 acceleration { get; private set; }
		public float deltaTime { get; private set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public float updateInterval { get; set; }
	}

	public static class Input
	{
		// Held state changes reach the scripts at the next frame start, with Down/Up true for that one frame.
		sealed class Buttons<T>
		{
			HashSet<T> m_device = new HashSet<T>(), m_pressed = new HashSet<T>(), m_released = new HashSet<T>();
			HashSet<T> m_held = new HashSet<T>(), m_down = new HashSet<T>(), m_up = new HashSet<T>();
			public void set(T b, bool on)
			{
				if (on == m_device.Contains(b)) return;
				if (on) { m_device.Add(b); m_pressed.Add(b); } else { m_device.Remove(b); m_released.Add(b); }
			}
			public void new_frame()
			{
				m_held = new HashSet<T>(m_device);
				m_down = m_pressed; m_up = m_released;
				m_pressed = new HashSet<T>(); m_released = new HashSet<T>();
			}
			public bool held(T b) { return m_held.Contains(b); }
			public bool down(T b) { return m_down.Contains(b); }
			public bool up(T b) { return m_up.Contains(b); }
		}

		static readonly Buttons<int> s_mouse = new Buttons<int>();
		static readonly Buttons<KeyCode> s_keys = new Buttons<KeyCode>();
		static List<AccelerationEvent> s_pendingEvents = new List<AccelerationEvent>(), s_events = new List<AccelerationEvent>();
		static readonly Gyroscope s_gyro = new Gyroscope();

		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButton(int button) { return s_mouse.held(button); }
		public static bool GetMouseButtonDown(int button) { return s_mouse.down(button); }
		public static bool GetMouseButtonUp(int button) { return s_mouse.up(button); }
		public static bool GetKey(KeyCode key) { return s_keys.held(key); }

		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool multiTouchEnabled { get; set; } = true;

		public static Vector3 acceleration { get; private set; } = new Vector3(0f, 0f, -1f);
		public static int accelerationEventCount { get { return s_events.Count; } }
		public static AccelerationEvent GetAccelerationEvent(int index) { return s_events[index]; }
		public static bool compensateSensors { get; set; } = true;
		public static Gyroscope gyro { get { return s_gyro; } }

		// Stand-in only: the device's part, set by the host or a test. Position and acceleration are seen at once;
		// buttons, keys and acceleration events from the next frame on (Engine.RunFrame calls NewFrame first).
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetMouseButton(int button, bool pressed) { s_mouse.set(button, pressed); }
		public static void SetKey(KeyCode key, bool pressed) { s_keys.set(key, pressed); }
		public static void SetAcceleration(Vector3 value) { acceleration = value; }
		public static void AddAccelerationEvent(Vector3 value, float deltaTime)
		{
			s_pendingEvents.Add(new AccelerationEvent(value, deltaTime));
			acceleration = value;
		}

		internal static void NewFrame()
		{
			s_mouse.new_frame();
			s_keys.new_frame();
			s_events = s_pendingEvents;
			s_pendingEvents = new List<AccelerationEvent>();
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		static Resolution s_resolution = new Resolution { width = 960, height = 640, refreshRate = 60 };
		public static int width { get { return s_resolution.width; } }
		public static int height { get { return s_resolution.height; } }
		public static Resolution currentResolution { get { return s_resolution; } }

		// The host sets the device's screen through it, as a standalone player would.
		public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			s_resolution = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : s_resolution.refreshRate };
		}
	}
}
