/*
 * Feeds simulated mouse and accelerometer input, one frame at a time, into Gesture,
 * AccelerationInput and ContactTracker, and checks what each reports. A stroke is pressed at its
 * first point, moved through every point on successive frames and released, and the recognised
 * gesture is then taken with Pop. The tilt and shake test calls update after each frame so the
 * input object sees that frame's acceleration events. The tracker test compares the smoothed speed
 * with the raw speed measured in UI time.
 */
using UnityEngine;
using Xunit;

public class GestureTests
{
	// A press, the mouse through the points (screen pixels, bottom-left origin) one per frame, then a release.
	static void Stroke(params Vector2[] points)
	{
		Input.SetMousePosition(points[0]);
		Input.SetMouseButton(0, true);
		Scene.Frames(1);
		foreach (var p in points) { Input.SetMousePosition(p); Scene.Frames(1); }
		Input.SetMouseButton(0, false);
		Scene.Frames(1);
	}

	/// <summary>
	/// Seventeen points on a radius-100 circle around (400, 300), a sixteenth of a turn apart: i
	/// runs from 0 to 16, so the angle goes from 0 to 2π times turn and the loop ends where it
	/// began; turn -1 runs the other way round.
	/// </summary>
	static Vector2[] Circle(float turn)
	{
		var points = new Vector2[17];
		for (int i = 0; i < points.Length; ++i)
			points[i] = new Vector2(400, 300) + 100 * new Vector2(Mathf.Cos(turn * i * (float)System.Math.PI / 8), Mathf.Sin(turn * i * (float)System.Math.PI / 8));
		return points;
	}

	[Fact]
	public void MouseStrokesGiveSlidesAndRolls()
	{
		Scene.New();
		var gesture = Gesture.Instance;
		Scene.Frames(1);

		Stroke(new Vector2(100, 300), new Vector2(130, 305), new Vector2(160, 298), new Vector2(190, 302), new Vector2(220, 300), new Vector2(250, 301));
		Assert.True(gesture.Filled);
		Assert.Equal(GestureType.slide_right, gesture.Pop().gesture);
		Stroke(new Vector2(300, 100), new Vector2(302, 130), new Vector2(298, 160), new Vector2(300, 190), new Vector2(301, 220));
		Assert.Equal(GestureType.slide_up, gesture.Pop().gesture);
		Stroke(Circle(1));
		var roll = gesture.Pop();
		Assert.Equal(GestureType.roll_right, roll.gesture);
		// The full loop is expected to report a rotation between 300 and 360.
		Assert.InRange(roll.rotation, 300, 360);
		Stroke(Circle(-1));
		Assert.Equal(GestureType.roll_left, gesture.Pop().gesture);
		// A stroke of about 20 px is expected to give no gesture, and Gesture.Instance is still
		// the same object afterwards.
		Stroke(new Vector2(100, 100), new Vector2(103, 102), new Vector2(120, 100));
		Assert.False(gesture.Filled);
		Assert.Same(gesture, Gesture.Instance);
	}

	[Fact]
	public void TiltGivesTheAngleAndAShakeIsDetectedFromAccelerationEvents()
	{
		Scene.New();
		var input = new AccelerationInput();
		input.init();
		System.Action<float[]> frame = zs => {
			foreach (float z in zs) Input.AddAccelerationEvent(new Vector3(0.5f, 0, z), 0.01f);
			Scene.Frames(1);
			input.update();
		};

		// x 0.5 against z -0.866 is expected to read as 30 degrees, since sin 30° is 0.5 and cos
		// 30° is 0.866; the later (-0.342, -0.940) reads as -20, the sign following x.
		Input.SetAcceleration(new Vector3(0.5f, 0, -0.866f));
		Scene.Frames(1);
		input.update();
		Assert.Equal(30, input.angle, 2);
		frame(new[] { -0.9f, -0.85f });				// a device giving several events a frame
		Assert.False(input.f_shake);
		// One event far from its neighbours (-0.2 between -0.9 and -0.8) flags a shake, and the
		// next frame of steady values clears it again.
		frame(new[] { -0.9f, -0.2f, -0.8f });
		Assert.True(input.f_shake);
		frame(new[] { -0.9f, -0.85f });
		Assert.False(input.f_shake);

		for (int i = 0; i < 16; ++i) frame(new[] { -0.9f });		// one event a frame: after eight frames, the last eight are kept
		Assert.False(input.f_shake);
		// The -0.1 event stays among the eight kept events for the next seven frames, so the flag
		// holds; the eighth steady frame pushes it out and clears the flag.
		frame(new[] { -0.1f });
		Assert.True(input.f_shake);
		for (int i = 0; i < 7; ++i) frame(new[] { -0.9f });
		Assert.True(input.f_shake);
		frame(new[] { -0.9f });
		Assert.False(input.f_shake);
		Input.SetAcceleration(new Vector3(-0.34202f, 0, -0.93969f));
		Scene.Frames(1);
		input.update();
		Assert.Equal(-20, input.angle, 2);
	}

	[Fact]
	public void ContactTrackerSmoothsTheDragSpeed()
	{
		Scene.New();
		Scene.SettleUI();
		var tracker = new ContactTracker();
		var p = new Vector2(100, 100);
		tracker.first(p);
		Scene.Frames(1);
		tracker.next(p += new Vector2(10, 0));		// 10 px a frame (600 px/s), seen at a third at first
		Assert.Equal(200, tracker.Speed.x, 0);
		float raw = 0;
		for (int i = 0; i < 20; ++i)
		{
			float t = UI.CurrentTime;
			Scene.Frames(1);
			tracker.next(p += new Vector2(10, 0));
			// raw is the true speed over the last frame's UI time, so after twenty frames the
			// smoothed speed must be within 10% of it.
			raw = 10 / (UI.CurrentTime - t);			// in UI time
		}
		float moving = tracker.Speed.x;
		Assert.InRange(moving / raw, 0.9f, 1.1f);
		Assert.Equal(p, tracker.Pos);
		// Twenty frames without movement must bring the speed below 1% of its moving value.
		for (int i = 0; i < 20; ++i) { Scene.Frames(1); tracker.next(p); }
		Assert.InRange(tracker.Speed.x / moving, 0, 0.01f);
		tracker.next(p + new Vector2(50, 0));			// no time passed: no change
		Assert.Equal(p, tracker.Pos);
	}
}
