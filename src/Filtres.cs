/*
 * Low-pass filters a 2D value over time, using Unity's clock or the UI's smoothed clock.
 */
using UnityEngine;

namespace Filtres
{
    public class TimeDependant
    {
        protected float time;
        
        // choix du temps actuel par defaut: Time.time, optionnellement UI.CurrentTime
        public bool f_for_ui;
        
        protected float CurrentTime
        {
			get
			{
				return f_for_ui ? UI.CurrentTime : Time.time;
			}
		}
	}
    
	public class PasseBas : TimeDependant
	{
		Vector2 s;
		public float tau = 0.05f;
		
		public Vector2 output
		{
			get
			{
				return s;
			}
		}
		
		public void reset(Vector2 s0)
		{
			time = CurrentTime;
			s = s0;
		}
		
		public void set(Vector2 e)
		{
			float ntime = CurrentTime;
			
			float dtime = ntime - time;
			time = ntime;
			
			// Tau 0.05 with 0.01 s elapsed moves s a fifth toward e; a gap of tau or more snaps s
			// to e.
			if (dtime > 0)
				s = s + (e - s) * Mathf.Min(dtime / tau, 1f);
		}
	}
}
