/*
 * Turns accelerometer readings into a tilt angle and a shake flag; the caller runs init once and
 * then update each frame. A shake means the spread of z over recent readings is larger than
 * shake_threshold. At first the spread comes from the current frame's events. Once eight frames in
 * a row each deliver at most one event, it switches for good to an eight-slot ring of the latest
 * event values.
 */
using UnityEngine;


public class AccelerationInput
{
	public bool f_shake = false;
	public float shake_threshold = .5f;
	public float angle = 0;
	const int sampling_countdown_init = 8;
	bool f_use_sampling = false;
	float[] samples = new float[sampling_countdown_init];
	int sample_cursor = 0;
	int sampling_countdown = sampling_countdown_init;
	
	void push_sample(float s)
	{
		samples[sample_cursor] = s;
		// The mask wraps the cursor from 7 back to 0, so it relies on the buffer holding exactly
		// eight entries.
		sample_cursor = (sample_cursor + 1) & 7;
	}
	
	void detect_sampling_need()
	{
		if (f_use_sampling) return;
		if (Input.accelerationEventCount > 1)
		{
			sampling_countdown = sampling_countdown_init;
		}
		else 
		{
			sampling_countdown --;
		}
		if (sampling_countdown == 0)
		{
			f_use_sampling = true;
			reset_samples();
		}
	}
	void reset_samples()
	{
		sample_cursor = 0;
		for (int i = 0; i < sampling_countdown_init; i++)
		{
			// Every slot gets the current reading, so the spread starts at zero.
			samples[i] = Input.acceleration.z;
		}
	}
	
	public void init()
	{
        if (SystemInfo.supportsGyroscope) {
            Input.gyro.enabled = true;
            Input.gyro.updateInterval = Time.fixedDeltaTime;
        }
		f_shake = false;
		angle = 0;
		reset_samples();
	}
	
	public void update()
	{
        angle = Mathf.Asin(Input.acceleration.normalized.x)*Mathf.Rad2Deg;
		float z = Input.acceleration.normalized.z;
		
		if (f_use_sampling)
		{
			for (int i = 0; i < Input.accelerationEventCount; i++)
			{
				var evt = Input.GetAccelerationEvent (i);
				var cz = evt.acceleration.z;
				push_sample(cz);
			}
			
			float minz = float.MaxValue, maxz = float.MinValue;
			for (int i = 0; i < sampling_countdown_init; i++)
			{
				var c = samples[i];
				minz = Mathf.Min(minz, c);
				maxz = Mathf.Max(maxz, c);
			}
			// For example, samples from -0.2 to 0.4 give a spread of 0.6, which is above the
			// default threshold of 0.5.
			float deltaz = Mathf.Abs(maxz-minz);
			
			f_shake =  deltaz > shake_threshold;
		}
		else
		{
			detect_sampling_need();
			int events_count = Input.accelerationEventCount;
			float minz = float.MaxValue, maxz = float.MinValue;
			for (int i = 0; i < events_count; i++)
			{
				var evt = Input.GetAccelerationEvent(i);
				var cz = evt.acceleration.z;
				minz = Mathf.Min(minz, cz);
				maxz = Mathf.Max(maxz, cz);
			}
			minz = Mathf.Min(minz, z);
			maxz = Mathf.Max(maxz, z);
			
			float deltaz = Mathf.Abs(maxz-minz);
			
			if (events_count > 1)
			{
				f_shake = deltaz > shake_threshold;
			}
			else {
				f_shake = false;
			}
		}
	}
}
