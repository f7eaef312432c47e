/*
 * Mission progress counters. Each subclass overrides one game-event hook and feeds it into add,
 * which caps the count at Threshold and calls finishing once when it is reached. finishing plays
 * the mission sound, posts the mission text and calls the achievement callback. The bike-visual
 * variant instead treats currentvalue as a bitmask.
 */
using UnityEngine;


public class
  MissionTrigger
{
  public int 	  currentvalue;
  public int	  Threshold;
  public string		  NameOfItemToCount;
  public int	  tbl_id;

  public virtual float  Ratio {
	get {
	  // Progress as a fraction, for example 3 of 4 gives 0.75.
	  return (float)currentvalue / (float)Threshold;
	}
  }

  public virtual bool Finished {
	get {
	  return currentvalue == Threshold;
	}
  }

  public virtual void move(int x) {}
  public virtual void stunt(string stuntname) {}
  public virtual void collect(int coins) {}
  public virtual void spend(int coins) {}
  public virtual void use() {}
  public virtual void start_game() {}
  public virtual void end_game() {}
  
  public virtual void unlock()
  {
  	if (!Finished) {
  	  currentvalue = Threshold;
	  finishing();
	}
  }
  
  protected void add(int n)
  {
  	if (!Finished) {
  	  // Capping keeps Finished an exact equality test: with Threshold 10 and a count of 8, add(5)
  	  // stores 10, not 13.
  	  currentvalue = Mathf.Min(Threshold,currentvalue + n);
	  if (Finished) finishing();
	}
  }
  
  protected void finishing()
  {
  	UserSound us=Game.Instance.m_SoundMission;
	if (us.clip==null) {
	  Debug.Log("le son pour la mission est absent");
	  Debug.Break();
	}
	else {
	  AudioSource.PlayClipAtPoint(us.clip,Vector3.zero,us.volume);
	}
	
  	UIinfoPanel.post( Game.Instance.mission_text(tbl_id) );
  	Game.Instance.cb_achievement_on_mission_done();
  }
}

public class 
  MissionTriggerRunner 
  : MissionTrigger 
{
  public override void move(int x) { add(x); }
  public override void start_game()  
  { 
  	// Runner progress restarts each game unless the mission is already finished, while the Total
  	// variant keeps adding across games.
  	if (!Finished)  currentvalue = 0;
  }
}

public class 
  MissionTriggerRunnerTotal 
  : MissionTrigger 
{
  public override void move(int x) { add(x); }
}

public class 
  MissionTriggerSpender 
  : MissionTrigger 
{
  public override void spend(int coins) { add(coins); }
}

public class 
  MissionTriggerCollector 
  : MissionTrigger 
{
  public override void collect(int coins) { add(coins); }
}

public class 
  MissionTriggerStunt 
  : MissionTrigger 
{
  public override void stunt(string stuntname) { 
    // A null or empty item name counts every stunt.
    if (stuntname == NameOfItemToCount || 
							  string.IsNullOrEmpty(NameOfItemToCount))
      add(1);
  }
}

public class 
  MissionTriggerUse 
  : MissionTrigger 
{
  public override void use() { add(1); }
}

public class
  MissionTriggerBike
  : MissionTrigger 
{
  public override void start_game()  
  { 
  	if (!Finished)  currentvalue = 0; 
  	if (Game.Instance.BikeEquipment == NameOfItemToCount)  add(1);
  }
}

public class
  MissionTriggerBikeAll
  : MissionTrigger
{
  public override float  Ratio {
	get {
	  return (float)bits() / (float)Threshold;
	}
  }

  public override bool Finished {
	get {
	  return bits() >= Threshold;
	}
  }
  
  int m_bits;
  
  public override void  start_game()
  { 
  	// Each bike visual owns one bit. A visual already recorded leaves the mask unchanged, so
  	// repeats are not counted twice.
  	int bit = 1 << (int)Game.Instance.BikeVisual;
  	if ((currentvalue & bit) == 0) {
  	  currentvalue |= bit;
  	  m_bits =  bits();
	  if (Finished)  finishing();
	}
	else {
	  m_bits = bits();
	}
  }

  int bits()
  {
  	int n=0;
  	
  	// i doubles until the shift overflows to zero after the top bit, so all 32 bits are tested; a
  	// mask of 0b1011 gives 3.
  	for (int i=1;i!=0;i<<=1) 
  	  if ((i & currentvalue) != 0)
  	    ++n;
  	    
  	return n;
  }
  
  public override void unlock()
  {
    if (!Finished) {
  	  m_bits = Threshold;
  	  for(int i=0;i<m_bits;i++)  currentvalue |= (1 << i); 
	  finishing();
	}
  }

}
