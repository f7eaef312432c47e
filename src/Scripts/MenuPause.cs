/*
 * Runs the pause or start panel, which lists three missions with two text lines, a check mark and
 * a percentage each. Start pauses the game when the panel is the start panel, then builds the
 * links and fills the content, and on_enable refills it. While the panel is visible, Update reads
 * the HudMenu page's released items: resume, quit to the menu, or restart as the tutorial.
 */
using System;
using UnityEngine;
using Prime31;

public class MenuPause : MonoBehaviour
{
	UIText gui_mission1_ligne1;
	UIText gui_mission1_ligne2;
	UIText gui_mission2_ligne1;
	UIText gui_mission2_ligne2;
	UIText gui_mission3_ligne1;
	UIText gui_mission3_ligne2;
	UIText gui_ratio1;
	UIText gui_ratio2;
	UIText gui_ratio3;
	UIImage gui_check1;
	UIImage gui_check2;
	UIImage gui_check3;
	UIText gui_titre;
	
	UIRootItem gui_root = null;
	UIBaseItem gui_me = null;
	/// <summary>
	/// Only Start reads this, so changing it later has no effect.
	/// </summary>
	public bool m_isStartPanel = true;
	
	void build_links()
	{
		if(gui_root!=null)
			return;

		gui_me = this.GetComponent<UIBaseItem>();
		// Button releases are read from the HudMenu page, while the texts are looked up under this
		// panel.
		gui_root = UI.Page("HudMenu");

		gui_mission1_ligne1 = UI.SubItem<UIText>(this,"Def mission1 - line 1");
		gui_mission1_ligne2 = UI.SubItem<UIText>(this,"Def mission1 - line 2");
		gui_mission2_ligne1 = UI.SubItem<UIText>(this,"Def mission2 - line 1");
		gui_mission2_ligne2 = UI.SubItem<UIText>(this,"Def mission2 - line 2");
		gui_mission3_ligne1 = UI.SubItem<UIText>(this,"Def mission3 - line 1");
		gui_mission3_ligne2 = UI.SubItem<UIText>(this,"Def mission3 - line 2");
		gui_check1 = UI.SubItem<UIImage>(this,"Checked 1 pause");
		gui_check2 = UI.SubItem<UIImage>(this,"Checked 2 pause");
		gui_check3 = UI.SubItem<UIImage>(this,"Checked 3 pause");
		gui_ratio1 = UI.SubItem<UIText>(this,"mission ratio 1");
		gui_ratio2 = UI.SubItem<UIText>(this,"mission ratio 2");
		gui_ratio3 = UI.SubItem<UIText>(this,"mission ratio 3");
	}
	
	void fill_content()
	{
		// Guards against filling before build_links has run, since all text fields would still be
		// null.
		if(gui_root==null)
			return;
		
		// on rafraichit les champs de missions
		// en tranchant les versions trop longues
		var slivs = Game.format(Game.Instance.mission_text(0).Replace("%", " "), 25, 2);
		
		gui_mission1_ligne1.m_text = slivs[0];
		gui_mission1_ligne2.m_text = slivs[1];
		
		slivs = Game.format(Game.Instance.mission_text(1).Replace("%", " "), 25, 2);
		
		gui_mission2_ligne1.m_text = slivs[0];
		gui_mission2_ligne2.m_text = slivs[1];
		
		slivs = Game.format(Game.Instance.mission_text(2).Replace("%", " "), 25, 2);
		
		gui_mission3_ligne1.m_text = slivs[0];
		gui_mission3_ligne2.m_text = slivs[1];
		
		gui_check1.enabled = Game.Instance.mission_finished(0);
		gui_check2.enabled = Game.Instance.mission_finished(1);
		gui_check3.enabled = Game.Instance.mission_finished(2);
		// A ratio of 40 is shown as "40%".
		gui_ratio1.m_text = Game.Instance.mission_ratio(0).ToString()+"%";
		gui_ratio2.m_text = Game.Instance.mission_ratio(1).ToString()+"%";
		gui_ratio3.m_text = Game.Instance.mission_ratio(2).ToString()+"%";
	}
	
	void on_enable()
	{
		fill_content();
	}
	
	// Use this for initialization
	void Start ()
	{
		if (m_isStartPanel)
		{
			Game.Instance.Pause = true;
		}
		
		build_links();
		
		fill_content ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Relies on Start having built the links, because gui_me is null before that.
		if(! gui_me.Visible)
			return;
		
		foreach(var me in gui_root.m_released)
		{
			switch(me.name)
			{
				default:
					break;
				// Both names fall into one branch that resumes play and hides the panel.
				case "pause close":
				case "pause bouton droit":
					Game.Instance.Pause = false;
					gui_me.enabled =false;
					break;
				// Leaves the run: unpauses, hides the panel, ends the bike's game with false and
				// returns to the menu.
				case "pause bouton gauche":
					Game.Instance.Pause = false;
					gui_me.enabled =false;
					Game.Instance.Bike.endgame(false);
					
					Game.Instance.GameMode = EGameMode.menu;
					break;
				// Clearing the key means the home play button no longer finds "skip", so later
				// runs go through the tutorial again.
				case "start bouton tutorial":
					// on efface le record tutoriel
					// pas le choix en cas de tutorial important
					Game.Instance.m_account.set_key("tutorial",string.Empty);
					
					Game.Instance.Bike.endgame(false);
					Game.Instance.GameMode = EGameMode.tutorial;
					break;
			}
		}
	}
}
