/*
 * Fills the end-of-game frame with the last run's distance, the coins grabbed and, for each of
 * three missions, either a check mark or a "plus" button. Refresh relinks the items and then
 * applies the values, and it is called by the home menu, on enable, and by Update while the root
 * is still unset. Update reads the HOME page's released items and sends a pressed "plus" button to
 * the shop on the matching unlock product.
 */
using UnityEngine;
using Prime31;

public class MenuLastPerformance : MonoBehaviour
{
	UIText gui_distance;
	UIText gui_coins;
	UIBaseItem gui_check1;
	UIBaseItem gui_check2;
	UIBaseItem gui_check3;
	
	UIBaseItem gui_plus1;
	UIBaseItem gui_plus2;
	UIBaseItem gui_plus3;
	
	UIImage gui_panel;
	UIRootItem gui_root = null;
	
	public void refresh()
	{
		links ();
		apply ();	
	}
	
	/// <summary>
	/// Unlike the home menu, the items are looked up again on every refresh and not cached.
	/// </summary>
	void links()	
	{		
		gui_panel = UI.Item<UIImage>("cadreFinPartie");
		gui_distance = UI.SubItem<UIText>(gui_panel,"final distance");
		gui_coins = UI.SubItem<UIText>(gui_panel,"grabbed coins");		
		gui_check1 = UI.SubItem<UIBaseItem>(gui_panel,"Checked 1");
		gui_check2 = UI.SubItem<UIBaseItem>(gui_panel,"Checked 2");
		gui_check3 = UI.SubItem<UIBaseItem>(gui_panel,"Checked 3");
		
		gui_plus1 = UI.SubItem<UIBaseItem>(gui_panel,"plus 1");
		gui_plus2 = UI.SubItem<UIBaseItem>(gui_panel,"plus 2");
		gui_plus3 = UI.SubItem<UIBaseItem>(gui_panel,"plus 3");
		
		gui_root = UI.Page("HOME");
	}
	
	void apply()
	{		
		Stockage.Account account = Game.Instance.m_account;
		
		// Gives, for example, 1500 as "1,500 m" under an English culture.
		gui_distance.m_text = string.Format("{0:#,0} m",
			account.m_score.distance);
		
		gui_coins.m_text = string.Format("{0:#,0}",
			Game.Instance.m_last_coins_grabbed);

		// Missions are indexed 0 to 2 here but named 1 to 3 in the UI.
		bool m1 = Game.Instance.mission_finished(0),
			m2 = Game.Instance.mission_finished(1),
			m3 = Game.Instance.mission_finished(2);
		
		// For each mission exactly one of the plus button and the check mark is visible.
		gui_plus1.enabled = ! m1;
		gui_plus2.enabled = ! m2;
		gui_plus3.enabled = ! m3;
		
		gui_check1.enabled = m1;
		gui_check2.enabled = m2;
		gui_check3.enabled = m3;
	}
	
	void on_enable()
	{
		refresh();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Until the first refresh the root is null, so this frame only links and fills, and input
		// is handled from the next frame.
		if (null == gui_root)
		{
			refresh ();
			return;
		}
		
		foreach(var me in gui_root.m_released)
		{
			switch(me.name)
			{
				case "plus 1":
					unlock(1);
					break;
				case "plus 2":
					unlock(2);
					break;
				case "plus 3":
					unlock(3);
					break;
			}
		}
	}
	
	/// <summary>
	/// Id 1 to 3 becomes the product code "unlock 1" to "unlock 3", set after the page switch.
	/// </summary>
	void unlock(int id)
	{
		UI.GoPage("shop page", this);
		UI.Page("shop page").GetComponent<MenuShop>().CurrentProductCode = "unlock "+id;
	}
}
