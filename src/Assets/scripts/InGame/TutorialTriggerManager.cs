using UnityEngine;
using System.Collections.Generic;
using System;

/*
 * This class handles everything in the tutorial level.
 * Checking ensure we get back the bike at a wanted place in the level.
 * Move message are displayed when the organisation has been checked by the player.
 **/
public class TutorialTriggerManager : MonoBehaviour
{
	/*
	 * This serie of class are used for automaticly consume the tutorials and associate them with actions.
	 * */ 
	internal class TriggerInfo
	{
		/// <summary>
		/// The step fires when the bike x passes pos_from; pos_to becomes the failure limit.
		/// </summary>
		public float pos_from;
		public float pos_to;
		public TutorialTrigger.Trigger what;

		public TriggerInfo( float _from, float _to, TutorialTrigger.Trigger _what )
		{
			pos_from = _from;
			pos_to = _to;
			what = _what;
		}
	}

	/// <summary>
	/// Lives from its trigger until the wanted move arrives or the bike crosses the limit, and
	/// keeps the game slowed meanwhile.
	/// </summary>
	internal class TriggerAssoc
	{
		private TutorialTriggerManager parent;
		private UIBaseItem display_item;
		private string wanted_message;
		private float limit;

		public TriggerAssoc( TutorialTriggerManager _parent, string display, string _wanted_message, float _limit )
		{
			limit = _limit;
			parent = _parent;
			wanted_message = _wanted_message;
			display_item = UI.Item(display);
			display_item.enabled = true;
			// Unsubscribed in suicide; otherwise the handler would keep firing after removal.
			parent.m_bike.MoveChanged += cb_action;

			Game.Instance.Slow = true;
		}

		private void cb_action( string message )
		{
			if ( message != wanted_message )
			{
				return;
			}

			suicide();
		}

		internal void update( float oldpos, float currentpos )
		{
			// Fails only on the frame the limit is crossed. With limit 50, old 49 and current 51
			// it fails; with old 50 it has already passed.
			if ( currentpos < limit || oldpos >= limit )
			{
				return;
			}

			parent.fail();
			suicide();
		}

		private void suicide()
		{
			display_item.enabled = false;
			parent.m_bike.MoveChanged -= cb_action;
			// Removes itself from the parent list, which is why Update walks that list backwards.
			parent.m_assoc.Remove(this);
			Game.Instance.Slow = false;
		}
	}

	private List<TriggerInfo> m_list = new List<TriggerInfo>();
	private List<TriggerAssoc> m_assoc = new List<TriggerAssoc>();

	private int m_id_in_list;
	private Transform m_bikeTransform;
	private BikeMove m_bike;

	/// <summary>
	/// Indexed by m_current_speed_id; faster and slower clamp it to the array bounds.
	/// </summary>
	public float[] m_speeds;
	private int m_current_speed_id;

	internal int m_num_failures; // For synthesis
	internal float m_mem_pos; 

	/*
	 * The buildup here is simple, we link to all our tutorial object (see TutorialTrigger class for more info)
	 * Then we sort them on their trigger point.
	 **/
	void Start()
	{
		foreach( TutorialTrigger tt in GetComponentsInChildren<TutorialTrigger>())
		{
			m_list.Add( new TriggerInfo( tt.Debut, tt.Fin, tt.m_what ));
		}

		/* Sort the list by ascending pos_from */
		m_list.Sort( (TriggerInfo x, TriggerInfo y) =>
		           {
			// The ascending order lets Update advance through the list with a single cursor.
			if ( x.pos_from > y.pos_from )
			{
				return 1;
			}
		else if ( x.pos_from < y.pos_from )
			{
				return -1;
			}
		else
			{
				return 0;
			}
		});

		m_id_in_list = 0; // Initialise the next item to compute in the list
		reset();
	}

	/**
	 * Reset is needed if we want to play this tutorial again
	 */
	public void reset()
	{
		m_assoc.Clear();
		m_id_in_list = 0; // Initialise the next item to compute in the list
		// The bike is looked up again on each reset, through the camera target.
		m_bikeTransform = GameObject.Find("Game Camera").GetComponent<CameraTracking>().target;
		m_bike = m_bikeTransform.GetComponent<BikeMove>();
		m_num_failures = 0;
		m_mem_pos = 0f;
		m_current_speed_id = 0;
	}

	/**
	 * This is frame read function that some how read like a robot:
	 * // Can I grab new item I have missed my lat frame ?
	 * // Do assessment for all needed assoc the the bike
	 * // Override bike speed.
	 **/
	void Update()
	{
		if ( ! gameObject.activeInHierarchy )
		{
			return;
		}
		float bike_pos = m_bikeTransform.position.x;

		// Catches up on every trigger passed since the last frame. A trigger exactly at the bike
		// position waits for the next frame.
		while ( m_id_in_list < m_list.Count && m_list[m_id_in_list].pos_from < bike_pos )
		{
			assoc(m_list[m_id_in_list]);
			++m_id_in_list;
		}

		for (int i = m_assoc.Count - 1; i >= 0; --i)	// an assoc may remove itself
		{
			m_assoc[i].update(m_mem_pos, bike_pos);
		}

		// Stored after the updates, so the next frame's crossing test starts from this position.
		m_mem_pos = bike_pos;

		if ( m_speeds != null && m_speeds.Length > 0 )
		{
			m_bike.target_speed = m_speeds[m_current_speed_id];
		}
	}

	/**
	 * This function is responsible for associating bike move and message
	 */
	private void assoc( TriggerInfo ti )
	{
		switch( ti.what )
		{
		case TutorialTrigger.Trigger.rail_up :
			assoc( "tutorial up", "rail up", ti.pos_to );
			break;
		case TutorialTrigger.Trigger.rail_down :
			assoc( "tutorial dn", "rail dn", ti.pos_to );
			break;
		case TutorialTrigger.Trigger.rotate  :
			assoc( "tutorial rotate", "rotate", ti.pos_to );
			break;
		case TutorialTrigger.Trigger.groundshake :
			assoc( "tutorial shake", "ground shake", ti.pos_to );
			break;
		case TutorialTrigger.Trigger.airshake :
			assoc( "tutorial shake", "air shake", ti.pos_to );
			break;
		case TutorialTrigger.Trigger.jump:
			assoc( "tutorial jump", "jump", ti.pos_to );
			break;
		case TutorialTrigger.Trigger.faster :
			// With three speeds the index stays within 0..2, so repeated faster triggers keep the
			// last speed.
			m_current_speed_id = Mathf.Clamp( m_current_speed_id + 1, m_speeds.GetLowerBound(0), m_speeds.GetUpperBound(0) );
			break;
		case TutorialTrigger.Trigger.slower :
			m_current_speed_id = Mathf.Clamp( m_current_speed_id - 1, m_speeds.GetLowerBound(0), m_speeds.GetUpperBound(0) );
			break;
		case TutorialTrigger.Trigger.finish :
			finish();
			break;
		}
	}

	private void assoc( string todisplay, string message, float limit )
	{
		m_assoc.Add( new TriggerAssoc( this, todisplay, message, limit ));
	}

	private void finish()
	{
		// fail calls finish directly, so a single missed move ends the run as a failure.
		bool success = m_num_failures == 0;

		Game.Instance.Pause = true;
		if ( success )
		{
			UIDialog.Instance.ShowMessage("You succeeded!", (UIDialog.RetButton obj)=>
			                              {
				m_bike.ThroughCollisions = false;
				m_bike.endgame(false);
				// Only a successful run stores "skip" under "tutorial".
				Game.Instance.m_account.set_key("tutorial", "skip");
				Game.Instance.GameMode = EGameMode.game;
			});
		} else 
		{
			
			UIDialog.Instance.ShowMessage( "Try again to succeed!", "Play", "Quit", 
			                              (UIDialog.RetButton retcode )=> { 
				m_bike.ThroughCollisions = false;
				m_bike.endgame(false);
				// Left is the "Play" button and restarts the tutorial; any other button returns to
				// the menu.
				if ( retcode == UIDialog.RetButton.Left )
				{
					Game.Instance.GameMode = EGameMode.tutorial;
				}
				else
				{
					Game.Instance.GameMode = EGameMode.menu ;
				}
			});
		}
	}

	private void fail()
	{
		m_num_failures++;
		finish();
	}
}
