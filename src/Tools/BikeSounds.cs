using UnityEngine;
using System;

[Serializable]
public class UserSound
{
  public AudioClip	clip;
  public float	volume;
}

public class BikeSounds : MonoBehaviour
{
  static Weak<BikeSounds> s_instance;
  
  public AudioSource	m_primary;
  public AudioSource  m_secondary;
  UserSound	m_bs1;
  
  //usuredSounds
  public UserSound	m_roulement; 	// "roulement velo"
  public UserSound	m_jump; 	// "saut_barre"
  public UserSound	m_collision; 	// "reception_saut_shock"
  public UserSound	m_collisionAndSlide; 	// "collison avec glissade"
  public UserSound	m_groundImpact; 	// "Bike ground impact" pour slide
  public UserSound	m_runTremplin;	// bruitage de la descente de rampe in the beginning
  public UserSound	m_airStunt;	// son stunt : STUNT !!!
  public UserSound	m_changeTrack;	// son de changement de piste
	public UserSound	m_gold;	// coins say "click"
	public UserSound	m_revival;
	public UserSound[]	m_publics;
  
  internal Rigidbody	m_body;

  float	volume;
  float	pitch;
  internal bool f_pause;
  internal bool f_roulement;

	
  public float speed0;
  public float speed1;
  public float pitch0;
  public float pitch1;

  public static BikeSounds Instance
  {
	get {return s_instance;}
  }
  
  void Start()
  {
	// Instance stays unset until the first Start runs.
	s_instance = this;
	m_body = rigidbody;
  }
  
  void Update()
  {
	bool f = f_roulement && !f_pause;
	
	// m_bs1 being non-null marks the rolling loop as playing, so it starts once and stops once
	// rather than restarting every frame.
	if (f && m_bs1 == null) { // roulement doit jouer mais il joue pas...
	  m_bs1 = m_roulement;
	  m_primary.clip = m_bs1.clip;
	  m_primary.volume = m_bs1.volume;
	  m_primary.Play();
	}
	else if (!f && m_bs1 != null) {
	  m_bs1 = null;
	  m_primary.Stop();
	  m_primary.clip = null;
	}

  	calcule_reglages();
  }
  
  void calcule_reglages()
  {
  	if (m_body == null)  return;
  	
  	float speed = m_body.velocity.magnitude;
	
	// Pitch rises linearly from 0 at rest to pitch1 at speed1. Example: pitch1 1.2, speed1 10,
	// speed 5 gives 0.6.
	if (speed < speed1)  pitch = pitch1 * speed / speed1;
	else             pitch = pitch1;
	
	m_primary.pitch = pitch;
  }
  
  public void play(UserSound bs)
  {
	// A sound with no clip is skipped silently; others play at this object's position.
	if (bs.clip != null)  AudioSource.PlayClipAtPoint(bs.clip, transform.position, bs.volume);
  }

  public void play_pos(UserSound bs)
  {
	play(bs);
  }

	public void Clamor()
	{
		int rand = Game.Instance.random(m_publics.Length);
		play_pos(m_publics[rand]);
	}
}
