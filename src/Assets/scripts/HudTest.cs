/*
 * Drives the in-game HUD. It binds named items under the HudMenu page, turns tilt, shake and
 * button presses into the input flags the bike reads, and spends power-ups. Start builds the stunt
 * table and binds every item, so it must run before Update. m_bike must be set before the page
 * becomes visible, because Update reads its position without a null check. Power-up buttons and
 * helper arrows are refreshed only when the bike's x crosses a distance threshold, not every
 * frame. good_stunt shows a timed label, and Update hides it when the countdown runs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class HudTest : MonoBehaviour
{
	/// <summary>
	/// Per-run caps that reset_tuto_buttons copies into the num_allowed fields. The boost and
	/// invincible caps limit what update_buttons shows, even when the account holds more.
	/// </summary>
	private const int ct_allowed_revival = 1;
	private const int ct_allowed_invincible = 1;
	private const int ct_allowed_boost = 3;
	
	private AccelerationInput acceleration = new AccelerationInput();
	/// <summary>
	/// Distances along the bike's x. Boost and invincible appear past the first one, teleport and
	/// super teleport only before their end values, and helper arrows before
	/// m_HudDistanceHelperArrows.
	/// </summary>
	public float m_HudDistanceInvisibleBoost = 100f;
	public float m_HudDistanceTeleportEnd = 250f;
	public float m_HudDistanceSuperTeleportEnd = 800f;
	public float m_HudDistanceHelperArrows = 150f;
	public float m_SuccessDisplayTime = 1.0f;
	
	public bool f_shake = false;
	public bool f_twist = false;
	public float twist = 0;
	public bool f_jump = false;
	public bool f_left = false;
	public bool f_right = false;
	Vector2 m_startpos;
	Vector2 m_currentpos;
	public float speed;
	UIText twist_item;
	UIBaseItem clic_left;
	UIBaseItem clic_right;
	UIBaseItem jump;
	UIRootItem root;
	
	
	
	
	internal UIText gui_distance;
	internal UIText gui_score;
	UIBaseItem gui_boost;
	UIBaseItem gui_invincible;
	UIBaseItem gui_bigteleport;
	UIBaseItem gui_teleport;
	UIText gui_boost_count;
	UIText gui_invincible_count;
	UIText gui_teleport_count;
	UIText gui_big_teleport_count;
	UIText gui_success;
	
	UIImage gui_arrowup;
	UIImage gui_arrowdn;
	UIImage gui_arrowjump;
	UIImage gui_help_shake;
	UIImage gui_help_rotate;
	
	Dictionary<string, StuntDisplay> m_dico_stunts = new Dictionary<string, StuntDisplay>();
	public UserSound m_SuccessSound;
	public UserSound m_BoosterSound;
	public UserSound m_InvincibleSound;
	public UserSound m_TeleportSound;
	float m_SuccessCountDownTime = 0;
	
	internal BikeMove m_bike;
	int num_allowed_revival;
	int num_allowed_invincible;
	int num_allowed_boost;
	public StuntDisplay[] m_StuntDisplay;
	/// <summary>
	/// Bike x from the previous visible frame, compared with the current x to detect threshold
	/// crossings.
	/// </summary>
	float old_dist;
	
	
	// Use this for initialization
	void Start ()
	{
	    foreach (var item in m_StuntDisplay)
	    {
		    // Dictionary.Add throws on a repeated key, so every m_keyName in m_StuntDisplay must
		    // be unique.
		    m_dico_stunts.Add(item.m_keyName, item);
	    }
		
		info("multiTouchEnabled", Input.multiTouchEnabled);
		info("compensateSensors", Input.compensateSensors);
		info("Accelerometer", SystemInfo.supportsAccelerometer);
		info("Gyroscope", SystemInfo.supportsGyroscope);
		
		acceleration.init();
		
		root = UI.Page("HudMenu");
		twist_item = UI.SubItem<UIText>(root, "twist");
		
		gui_distance = UI.SubItem<UIText>(root, "distance_value");
		gui_score = UI.SubItem<UIText>(root, "score_value");
		
		gui_boost = UI.SubItem<UIBaseItem>(root, "boost");
		gui_invincible = UI.SubItem<UIBaseItem>(root, "invincible");
		gui_bigteleport = UI.SubItem<UIBaseItem>(root, "big teleport");
		gui_teleport = UI.SubItem<UIBaseItem>(root, "teleport");
		
		gui_boost_count = UI.SubItem<UIText>(root, "boost count");
		gui_invincible_count = UI.SubItem<UIText>(root, "invincible count");
		gui_teleport_count = UI.SubItem<UIText>(root, "teleport count");
		gui_big_teleport_count = UI.SubItem<UIText>(root, "big teleport count");
		
		gui_success = UI.SubItem<UIText>(root, "good stunt");

		gui_arrowup = UI.SubItem<UIImage>(root, "here up");
		gui_arrowdn = UI.SubItem<UIImage>(root, "here dn");
		gui_arrowjump = UI.SubItem<UIImage>(root, "here jump");
		gui_help_shake = UI.SubItem<UIImage>(root, "help shake");
		gui_help_rotate = UI.SubItem<UIImage>(root, "help rotate");
		
		// reset_tuto_buttons runs first because it sets the per-run caps that update_buttons
		// reads.
		reset_tuto_buttons();
		update_buttons();
		update_help_arrows();
		
	}

	
	public void update_help_arrows()
	{
		// Arrows show only in game mode while the bike is still short of
		// m_HudDistanceHelperArrows; every other case falls through and hides them.
		if (m_bike != null) {
			if (Game.Instance.GameMode == EGameMode.game) {
				float x = m_bike.transform.position.x;
				if (x < m_HudDistanceHelperArrows) {
					gui_arrowdn.enabled = true;
					gui_arrowup.enabled = true;
					gui_arrowjump.enabled = true;
					return;
				}
			}
		}
		gui_arrowdn.enabled = false;
		gui_arrowup.enabled = false;
		gui_arrowjump.enabled = false;
	}
	
		
	/// <summary>
	/// Both help images are hidden on every call, and Update calls this every frame.
	/// </summary>
	void update_help_rotshake()
	{
		gui_help_shake.enabled = false;
		gui_help_rotate.enabled = false;
	}
	
	
	
	public void update_buttons()
	{
		// Boost and invincible show the smaller of the run allowance and the account stock. With
		// 10 boosters and an allowance of 3 the label reads 3; after one use, min(2, 9) gives 2.
		int v_boost = Mathf.Min(num_allowed_boost, Game.Instance.m_account.get_counter("booster"));
		int v_invincible = Mathf.Min(num_allowed_invincible, Game.Instance.m_account.get_counter("invincible"));
		int v_teleport = Game.Instance.m_account.get_counter("teleport");
		int v_super_teleport = Game.Instance.m_account.get_counter("superteleport");
		// The #,0 format adds group separators, so 1234 becomes 1,234 in cultures that use commas.
		gui_boost_count.m_text = string.Format("{0:#,0}", v_boost);
		gui_invincible_count.m_text = string.Format("{0:#,0}", v_invincible);
		gui_teleport_count.m_text = string.Format("{0:#,0}", v_teleport);
		gui_big_teleport_count.m_text = string.Format("{0:#,0}", v_super_teleport);
		
		if (m_bike != null && Game.Instance.GameMode == EGameMode.game) {
			float x = m_bike.transform.position.x;
			gui_boost.enabled = (x > m_HudDistanceInvisibleBoost) && (v_boost > 0);
			gui_invincible.enabled = (x > m_HudDistanceInvisibleBoost) && (v_invincible > 0);
			gui_teleport.enabled = (x < m_HudDistanceTeleportEnd) && (v_teleport > 0);
			gui_bigteleport.enabled = (x < m_HudDistanceSuperTeleportEnd) && (v_super_teleport > 0);
		}
		else {
			gui_boost.enabled = false;
			gui_invincible.enabled = false;
			gui_teleport.enabled = false;
			gui_bigteleport.enabled = false;
		}
		
		var b0 = UI.SubItem<UIBaseItem>(root, "tutorial skip");
		b0.enabled = Game.Instance.GameMode == EGameMode.tutorial;
	}
	
	void info(string name, bool f_supported)
	{
		Debug.Log(string.Format("{0}:{1}", name, f_supported));
	}
	
	/// <summary>
	/// True when a move goes from at or below the threshold to above it; swapping x0 and x1 detects
	/// a backward crossing. With threshold 250, a move from 249 to 251 is true and 251 to 249 is
	/// false.
	/// </summary>
	bool franchit(float x0, float x1, float threshold)
	{
		return (x0 <= threshold) && (x1 > threshold);
	}

	
	void Update ()
	{
		// While the HUD is hidden nothing is read or cleared, so the input flags keep their last
		// values.
		if (root.Visible == false) {
			return;
		}
		
		float d = m_bike.transform.position.x;
		
		// The crossing at 1 refreshes the buttons once the bike starts moving. Only the teleport
		// end is also checked for a backward crossing.
		if (franchit(old_dist, d, m_HudDistanceTeleportEnd) 
		||  franchit(old_dist, d, m_HudDistanceSuperTeleportEnd) 
		||	franchit(old_dist, d, m_HudDistanceInvisibleBoost) 
		||  franchit(d, old_dist, m_HudDistanceTeleportEnd) 
		||	franchit(old_dist, d, 1)) {
			update_buttons();
		}
		if (franchit(old_dist, d, m_HudDistanceHelperArrows) || franchit(d, old_dist, m_HudDistanceHelperArrows)) {
			update_help_arrows();
		}
		old_dist = d;
		
		update_help_rotshake();
		
		// The label stays until the countdown started by good_stunt drops to zero or below.
		if (m_SuccessCountDownTime > 0) {
			m_SuccessCountDownTime -= Time.deltaTime;
			if (m_SuccessCountDownTime <= 0) {
				m_SuccessCountDownTime = 0;
				gui_success.enabled = false;
			}
		}
		
		acceleration.update();
		// A tilt counts as a twist past 2 degrees. twist scales the angle so that 10 degrees gives
		// 0.5 and 20 degrees or more stays at 1.
		f_twist = Mathf.Abs(acceleration.angle) > 2;
		twist = Mathf.Clamp(acceleration.angle/20, -1, 1);
		// Holding the space key also sets the shake flag.
		f_shake = Input.GetKey(KeyCode.Space) || acceleration.f_shake;
		
		// Tap flags last one frame: they are cleared here and set again only for items pressed
		// this frame.
		f_jump = false;
		f_left = false;
		f_right = false;
		
		foreach (var item in root.m_just_pressed) 
		{
			switch (item.name)
			{
				case "click_jump":
					f_jump = true;
					break;
				case "click_left":
					f_left = true;
					break;
				case "click_right":
					f_right = true;
					break;
				// Each power-up case spends one from the account and refreshes the buttons so the
				// new count and visibility show. It then sets the bike's run mode, notifies
				// achievements and missions, and plays its sound. Boost and invincible also use up
				// part of the per-run allowance.
				case "teleport":
					Game.Instance.m_account.dec_counter("teleport");
					update_buttons();
					m_bike.RunMode = BikeMove.RunningMode.teleport;
					Game.Instance.cb_achievement_on_use_power();
					Game.Instance.cb_mission_use();
					AudioSource.PlayClipAtPoint(m_TeleportSound.clip, Vector3.zero, m_TeleportSound.volume);
					break;
				case "big teleport":
					Game.Instance.m_account.dec_counter("superteleport");
					update_buttons();
					m_bike.RunMode = BikeMove.RunningMode.bigteleport;
					Game.Instance.cb_achievement_on_use_power();
					Game.Instance.cb_mission_use();
					AudioSource.PlayClipAtPoint(m_TeleportSound.clip, Vector3.zero, m_TeleportSound.volume);
					break;
				case "boost":
					num_allowed_boost--;
					Game.Instance.m_account.dec_counter("booster");
					update_buttons();
					m_bike.raise_move_change("booster");
					m_bike.RunMode = BikeMove.RunningMode.boost;
					Game.Instance.cb_achievement_on_use_power();
					Game.Instance.cb_mission_use();
					AudioSource.PlayClipAtPoint(m_BoosterSound.clip, Vector3.zero, m_BoosterSound.volume);
					break;
				case "invincible":
					num_allowed_invincible--;
					Game.Instance.m_account.dec_counter("invincible");
					update_buttons();
					m_bike.RunMode = BikeMove.RunningMode.invincible;
					Game.Instance.cb_achievement_on_use_power();
					Game.Instance.cb_mission_use();
					AudioSource.PlayClipAtPoint(m_InvincibleSound.clip, Vector3.zero, m_InvincibleSound.volume);
					break;
				case "pause":
					// A press while the game is already paused does nothing.
					if (Game.Instance.Pause == false) {
						Game.Instance.Pause = true;
						UI.SubItem<UIBaseItem>(this, "CadrePause").enabled = true;
					}
					break;
				case "tutorial skip":
					// Skipping stores the tutorial key, ends the current ride and leaves the game
					// paused in game mode.
					Game.Instance.m_account.set_key("tutorial", "skip");
					
					Game.Instance.Bike.endgame(false);
					Game.Instance.Pause = true;
					Game.Instance.Slow = false;
					Game.Instance.GameMode = EGameMode.game;
					break;
			}
		}
		
		
	}
	public void good_stunt(string anim)
	{
		m_SuccessCountDownTime = m_SuccessDisplayTime;
		gui_success.enabled = true;
		// A known stunt name uses its configured label and colour; any other name is shown as is,
		// in white at alpha 0.612.
		if (m_dico_stunts.ContainsKey(anim))
		{
			StuntDisplay use = m_dico_stunts[anim];
			gui_success.m_text = use.m_displayName;
			gui_success.m_color = use.m_color;
		}
		else
		{
			gui_success.m_text = anim;
			gui_success.m_color = new Color(1, 1, 1, .612f);
		}
		if (m_SuccessSound != null && m_SuccessSound.clip != null)
		{
			AudioSource.PlayClipAtPoint(m_SuccessSound.clip, Vector3.zero, m_SuccessSound.volume);
		}
	}
	
	public void reset_tuto_buttons()
	{
		UI.SubItem<UIBaseItem>(this, "tutorial up").enabled = false;
		UI.SubItem<UIBaseItem>(this, "tutorial dn").enabled = false;
		UI.SubItem<UIBaseItem>(this, "tutorial rotate").enabled = false;
		UI.SubItem<UIBaseItem>(this, "tutorial shake").enabled = false;
		UI.SubItem<UIBaseItem>(this, "tutorial jump").enabled = false;
		
		UI.SubItem<UIBaseItem>(this, "tutorial label").enabled = Game.Instance.GameMode == EGameMode.tutorial;
		UI.SubItem<UIBaseItem>(this, "tutorial skip").enabled = Game.Instance.GameMode == EGameMode.tutorial;
		UI.SubItem<UIBaseItem>(this, "pause").enabled = Game.Instance.GameMode != EGameMode.tutorial;
		
		// Resetting the allowances here gives each run its full caps.
		num_allowed_revival = ct_allowed_revival;
		num_allowed_invincible = ct_allowed_invincible;
		num_allowed_boost = ct_allowed_boost;
	}
}
