/*
 * Blends a model's animation states by multiplying their weights each frame. Update first removes
 * and disposes faders that reached idle, resets every state's weight to 1, then runs each stage in
 * list order; since stages multiply weights, each one scales what earlier stages left. Mix puts
 * blenders at the front and Fade appends faders, so faders scale the blended result. Start must
 * run before Speed has any effect, because the speed-driven blender is created there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimUser : IDisposable
{
	public virtual void update(AnimControl2 root)
	{
		
	}

	public virtual void Dispose()
	{
	}
}

public class AnimBlender : AnimUser
{
	/// <summary>
	/// s1 is scaled by 1-k and s2 by k, so k=0 plays only s1 and k=1 only s2.
	/// </summary>
	public AnimationState s1;
	public AnimationState s2;
	public float k;
	float ntime=0.0f;
	public float kspeed = 1;
	
	public override void update(AnimControl2 root)
	{
		s1.enabled=true;
		s2.enabled=true;
		float blendedlength= Mathf.Lerp(s1.length,s2.length,k);
		s1.normalizedTime = ntime;
		s2.normalizedTime = ntime;
		s1.weight *= (1.0f-k)*1.0f;
		s2.weight *= (k)*1.0f;
		// Both clips share one phase, advanced by the blended length and wrapped into [0,1);
		// lengths 1s and 2s with k=0.5 give 1.5s per cycle at kspeed 1.
		ntime= Mathf.Repeat(ntime+((kspeed*Time.deltaTime)/(blendedlength)),1.0f);
	}
	
	public void rewind()
	{
		ntime = 0;
	}

	public override void Dispose()
	{
		// A blender whose states were never assigned has nothing to reset.
		if (s1 == null) {
			return;
		}
		
		if (s2 == null) {
			return;
		}
		
		ntime = 0;
		s1.enabled=false;
		s2.enabled=false;
		s1.normalizedTime = ntime;
		s2.normalizedTime = ntime;
	}
}

public class AnimFader : AnimUser
{
	public AnimationState target;
	public float fade_in_time;
	public float fade_out_time;
	public float weight=0.0f;
	
	public enum estate
	{
		none,
		sync,
		start,
		fadein,
		sustain,
		fadeout,
		stop,
		idle,
	}
	
	/// <summary>
	/// Starting in sync means a fader on an animation that is already playing waits until that
	/// animation is disabled, then restarts it.
	/// </summary>
	public estate state = estate.sync;
	estate oldstate = estate.none;

	public delegate void CB_enter_state(estate efrom,estate eto);
	public event CB_enter_state OnEnterState;

	bool f_freeze = false;

	float speed_mem;
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="AnimFader"/> is paused. It's totaly independant of time, so that is
	/// different than the Unity3D 'Pause' method.
	/// </summary>
	/// <value><c>true</c> if paused; otherwise, <c>false</c>.</value>
	public bool Paused
	{
		get { return f_freeze; }
		set {
			if (f_freeze == value) {
				return;
			}
			
			f_freeze = value;
			if (f_freeze) {
				// The clip's own speed is saved so unpausing restores it instead of setting 1.
				speed_mem = target.speed;
				target.speed = 0.0f;
			} else {
				target.speed = speed_mem;
			}
		}
	}
	
	/// <summary>
	/// Update the specified root.
	/// </summary>
	/// <param name='root'>
	/// Root.
	/// </param>
	public override void update(AnimControl2 root)
	{
		if (!f_freeze) {
			stm();
		}
		
		// Weights are still applied while paused, so a frozen fader keeps its current blend.
		applyblend(root);
	}
	
	void applyblend(AnimControl2 root)
	{
		if (target == null) {
			return;
		}
		
		if (!target.enabled) {
			return;
		}
		
		// The target gets weight and every other state gets 1-weight; at weight 0.3 the others
		// keep 70% of their weight.
		float blendweight = (1.0f-weight);
		
		foreach(AnimationState state in root.states) {
			if (state != target) {
				state.weight *= blendweight;
			} else {
				state.weight *= weight;
			}
		}
	}

	void stm()
	{
		bool f_change = false;
		
		// Listeners are told on the next update after a change, including a change to state made
		// from outside.
		if (oldstate != state) {
			if (OnEnterState != null) {
				OnEnterState(oldstate,state);
			}
			oldstate = state;
			f_change = true;
		}
	
		switch(state)
		{
		case estate.idle:
			break;
		case estate.sync:
			// this status happen when animation was enabled from outside and the controller didn't implied it
			if (!target.enabled) {
				state = estate.start;
			}
			break;
		case estate.start:
			// reset the local weight and start the target animation
			weight = 0.0f;
			target.time = 0.0f;
			target.blendMode = AnimationBlendMode.Blend;
			target.wrapMode = target.clip.wrapMode;
			target.enabled = true;
			state = estate.fadein;
			break;
		case estate.fadein:
			// With fade_in_time 0.25 and 60 frames per second, weight reaches 1 after about 15
			// frames.
			weight += Time.deltaTime/fade_in_time;
			if (!target.enabled) {
				Debug.LogError("gros soucis");
			}
			if (weight >= 1.0f) {
				weight = 1.0f;
				state = estate.sustain;
			}
			break;
		case estate.sustain:
			// this only test to let the remaining anim naturaly leave
			if (target.time+fade_out_time >= target.length) {
				state = estate.fadeout;
			}
			break;
		case estate.fadeout:
			// this half fade out that allow the animation to be removed smoothly
			weight -= Time.deltaTime/fade_out_time;
			if (weight <= 0.0f) {
				weight = 0.0f;
				state = estate.stop;
			}
			break;
		case estate.stop:
			weight = 0.0f;
			target.weight = 0.0f;
			target.time = 0.0f;
			target.enabled = false;
			state = estate.idle;
			break;
		}
	}
	
	public override void Dispose()
	{
		if (target != null) {
			Paused = false;
			state = estate.idle;
			// The idle notification is sent here because stm will not run again for this fader.
			if (oldstate != state) {
				if (OnEnterState != null) {
					OnEnterState(oldstate,state);
				}
				oldstate = state;
			}
			target.weight = 0.0f;
			target.time = 0.0f;
			target.enabled = false;
			target = null;
		}
		weight = 0.0f;
	}
}

public class AnimControl2 : MonoBehaviour
{
	/// <summary>
	/// The anim.
	/// </summary>
	internal Animation	anim;
	
	/// <summary>
	/// The states.
	/// </summary>
	internal AnimationState[] states;
	
	/// <summary>
	/// Order matters: blenders sit before faders, and faders apply in the order they were created.
	/// </summary>
	List<AnimUser>	blending_stages 	= new List<AnimUser>();

	public float m_speedLow = 15.0f;
	public float m_speedHigh = 30.0f;
	
	private AnimBlender riding;
	
	private AnimFader currentfader;
	
	// Use this for initialization
	
	void Start ()
	{
		Debug.Log("Start AnimControl2");
		anim = animation;
		// override wrap mode to avoid this confusing thing
		anim.wrapMode = WrapMode.Default;
		search_anims();
		riding = Mix(anim["SpeedMin"],anim["SpeedMax"]);
		update_mixer();
		animation.Sample();
	}
	
	private void search_anims()
	{
		List<AnimationState> animstates = new List<AnimationState>();
		List<string> names = new List<string>();
		foreach(AnimationState state in anim)
		{
			animstates.Add(state);
			names.Add(state.clip.name);
		}
		states = animstates.ToArray();
		Debug.Log("found :"+string.Join(",",names.ToArray()));
	}
	
	void Update()
	{
		update_mixer();
	}

	public float Speed
	{
		get { return m_currentSpeed/3.6f; }
		set {
			// Input is in m/s and is stored as km/h; 5 m/s gives 18 km/h, so k=(18-15)/15=0.2 at
			// normal playback speed.
			m_currentSpeed = value*3.6f;
			
			if (riding == null) {
				return;
			}
			
			if (m_currentSpeed < m_speedLow) {
				riding.k = 0.0f;
				// Below the low limit only the slow clip plays, slowed down: 2 m/s is 7.2 km/h, so
				// kspeed is 0.48.
				riding.kspeed = (m_currentSpeed/m_speedLow);
			} else if (m_currentSpeed > m_speedHigh) {
				riding.k = 1.0f;
				riding.kspeed = (m_currentSpeed/m_speedHigh);
			} else {
				riding.k = (m_currentSpeed-m_speedLow)/(m_speedHigh-m_speedLow);
				riding.kspeed = 1;
			}
		}
	}

	protected float m_currentSpeed;

	public AnimBlender Mix(AnimationState s1,AnimationState s2)
	{
		AnimBlender n = new AnimBlender();
		
		n.s1 = s1;
		n.s2 = s2;
		n.k = 0.5f;

		blending_stages.Insert(0,n);
		
		s1.enabled = true;
		s2.enabled = true;
		
		return n;
	}

	public AnimFader Fade(AnimationState state)
	{
		AnimFader fade = new AnimFader();
		fade.target = state;
		fade.fade_in_time = 0.25f;
		fade.fade_out_time = 0.25f;
		
		blending_stages.Add(fade);
		return fade;
	}
	
	public void Remove(AnimUser anim)
	{
		blending_stages.Remove(anim);
		if (anim != null) {
			anim.Dispose();
		}
	}
	
	private void update_mixer()
	{
		// Idle faders are disposed and dropped before weights are reset; blenders are never
		// dropped here.
		blending_stages.RemoveAll(delegate(AnimUser obj) {
			if (obj is AnimFader) {
				AnimFader tmp = obj as AnimFader;
				if (tmp.state == AnimFader.estate.idle) {
					tmp.Dispose();
					return true;
				}
				return false;
			} else if (obj is AnimBlender) {
				return false;
			} else {
				return false;
			}
		});

		foreach(AnimationState state in states)
		{
			state.weight = 1.0f;
		}
		
		foreach(AnimUser anim in blending_stages) {
			anim.update(this);
		}
	}
}
