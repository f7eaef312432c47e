/*
 * Shows the player's stock of the four power-ups on the HOME page. Each buy button either
 * purchases one or, when it can't be bought, sends the player to the shop. Start binds the count
 * labels and the shop's MenuShop component, and Update reacts to released buttons.
 */
using UnityEngine;

public class MenuConseils : MonoBehaviour
{
	UIRootItem	gui_root;
	UIText		gui_boosters;
	UIText		gui_invincibles;
	UIText		gui_teleports;
	UIText		gui_super_teleports;
	UIRootItem	gui_shop;
	
	MenuShop m_shop;
	
	
	void bind()
	{
		gui_root = UI.Page("HOME");
		gui_boosters = UI.Item<UIText>("HOME/cadre conseils/conseil 1/count");
		gui_invincibles = UI.Item<UIText>("HOME/cadre conseils/conseil 2/count");
		gui_teleports =	UI.Item<UIText>("HOME/cadre conseils/conseil 3/count");
		gui_super_teleports = UI.Item<UIText>("HOME/cadre conseils/conseil 4/count");
		
		// shop
		gui_shop = UI.Page("shop page");
		m_shop = gui_shop.GetComponent<MenuShop>();
	}
	
	void read_counters()
	{
		// Counters can't be shown until bind has run in Start.
		if (gui_root == null) return;
		gui_boosters.m_text =		Game.Instance.m_account.get_counter("booster").ToString();
		gui_invincibles.m_text =	Game.Instance.m_account.get_counter("invincible").ToString();
		gui_teleports.m_text =		Game.Instance.m_account.get_counter("teleport").ToString();
		gui_super_teleports.m_text =Game.Instance.m_account.get_counter("superteleport").ToString();
	}
	
	void	on_enable()
	{
		read_counters();
		UI.Item("options").enabled = false;
		UI.Item("CadreDemandeGoogle").enabled = false;
	}

	// Use this for initialization
	void Start ()
	{
		bind();
	}
	
	// Update is called once per frame
	void Update ()
	{
		foreach (var item in gui_root.m_released)
		{
			switch (item.name)
			{
				case "BoutonAchat1":
					buy("booster");
					break;
				case "BoutonAchat2":
					buy("invincible");
					break;
				case "BoutonAchat3":
					buy("teleport 1");
					break;
				case "BoutonAchat4":
					buy("super teleport 1");
					break;
				case "BoutonQuit conseils":
					// Closing disables this object's own UI item.
					GetComponent<UIBaseItem>().enabled = false;
					break;
			}
		}
	}
	
	void buy(string pcode)
	{
		Catalogue.Good item = m_shop.trouve_good(pcode);
		// An item that can't be bought opens the shop page with that product code selected. The
		// counters are read again in both cases.
		if (m_shop.canbuy(item)) {
			m_shop.buy(item);
		}
		else {
			UI.GoPage("shop page", this);
			m_shop.CurrentProductCode = pcode;
		}
		read_counters();
	}
}
