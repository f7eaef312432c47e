/*
 * Drives the home menu page by showing the account counters, the start-of-game or end-of-game
 * frame, and the Google and Facebook buttons, and by reacting to button releases. Start puts the
 * game in menu mode, opens the HOME page and subscribes to the Google, Facebook and coin-change
 * events, and OnDestroy removes every one of those subscriptions. The counters are redrawn on
 * display and on coin changes, and the sign-in buttons on display, on focus or pause changes and
 * on every Google callback. Update reads the released items of gui_root, which is only set once
 * build_links has run through a counter refresh.
 */
using UnityEngine;
using Prime31;
using Stockage;

public class MenuHome : MonoBehaviour
{
	/// <summary>
	/// Doubles as the "links built" flag: while it is null, build_links still has to look up the
	/// text items.
	/// </summary>
	UIRootItem gui_root=null;
	UIText gui_coeur;
	UIText gui_money;
	UIText gui_grade;
	UIText gui_my_best_score;
	int level_progress;

    /// <summary>
    /// Looks the sub-items up once by name under the root; later calls return at once because
    /// gui_root is no longer null.
    /// </summary>
    void build_links()
    {
		// on ignore si le lien est déjà établit sur l'élément GUI
		if(gui_root!=null)
			return;
		
		// sinon on le fait
		gui_root = gameObject.GetComponent<UIRootItem>();
		gui_coeur = UI.SubItem<UIText>(gui_root,"coeur amount");
		gui_money = UI.SubItem<UIText>(gui_root,"argent amount");
		gui_my_best_score = UI.SubItem<UIText>(gui_root,"my best score");
		gui_grade = UI.SubItem<UIText>(gui_root,"grade");
    }

	void affichage_des_compteurs()
    {
		Account account = Game.Instance.m_account;
		
        // Must run before any gui_ field is written below, since those fields stay null until the
        // links are built.
        build_links();

		// on ajuste les scores en cas d'erreur (ex: achat in game avec revert mais métriques validées)
		Game.Instance.ajuste_scores();
		
		// ensuite on peut afficher les components de score.
		gui_coeur.m_text = string.Format("{0:#,#0}",account.get_counter("revival"));
		gui_money.m_text = string.Format("{0:#,#0}",account.Coins);
		gui_grade.m_text = string.Format("{0:#,#0}",account.m_missionstate.currentSet);

		gui_my_best_score.m_text = string.Format("{0:#,#0}",account.m_best_score.distance);

		// A negative value selects the start-of-game frame, and zero or more shows the end-of-game
		// frame instead, so only one of the two is ever enabled.
		if(Game.Instance.m_last_coins_grabbed < 0)
		{
			UI.Item("cadreDebutPartie").enabled 
				= true;
			UI.Item("cadreFinPartie").enabled 
				= false;
		}
		else
		{
			UI.Item("cadreDebutPartie").enabled 
				= false;
			UI.Item("cadreFinPartie").enabled 
				= true;
			
			// Refresh runs after the frame is enabled, so it relinks and fills the distance, coins
			// and mission markers for the frame now shown.
			UI.Item<MenuLastPerformance>("cadreFinPartie")
				.refresh();
		}
    }
	
	/// <summary>
	/// The connected and disconnected support groups are always opposite, and the Google request
	/// frame is only closed here, never opened.
	/// </summary>
	void affichage_des_boutons_ggs()
	{
		// on active les boutons de support Google game services
		bool estConnecte = PlayGameServices.isSignedIn();
		
		UI.Item("SupportGGS").enabled 
			= estConnecte
				;
		UI.Item("SupportGGSDeconnecte").enabled 
			= ! estConnecte
				;
		
		if(estConnecte)
		{
			UI.Item("CadreDemandeGoogle").enabled
				= false;
		}
		
		// The recommend button stays hidden once the account carries the "fb_recommended" marker.
		UI.Item("BoutonFacebookRecommend").enabled
			= !Game.Instance.m_account.test_marker("fb_recommended");
	}
	
	// Use this for initialization
	void Start ()
	{
		Game.Instance.GameMode = EGameMode.menu;
		UI.GoPage("HOME");
		
	    // Every handler added here is removed in OnDestroy, so none of them runs after this
	    // component is gone.
	    GPGManager.authenticationSucceededEvent += cb_authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += cb_authenticationFailedEvent;
		GPGManager.licenseCheckFailedEvent += cb_licenseCheckFailedEvent;
		GPGManager.userSignedOutEvent += cb_userSignedOutEvent;	

        FacebookManager.sessionOpenedEvent += cb_fb_sessionOpenedEvent;
        FacebookManager.loginFailedEvent += cb_fb_loginFailedEvent;
		
		Game.Instance.m_account.CoinsChanged += HandleCoinsChanged;
	}

	/// <summary>
	/// The new coin value is ignored, and all counters are redrawn from the account.
	/// </summary>
	void HandleCoinsChanged (uint newcoins)
	{
		affichage_des_compteurs();
	}
	
	void on_display()
	{
		affichage_des_compteurs();
		affichage_des_boutons_ggs();
	}
	
	/// <summary>
	/// Re-reads the sign-in state whenever the app gains or loses focus.
	/// </summary>
	void OnApplicationFocus(bool f_focus)
	{
		affichage_des_boutons_ggs();
	}
	void OnApplicationPause(bool f_pause)
	{
		affichage_des_boutons_ggs();
	}
	void OnDestroy()
	{
		Game.Instance.m_account.CoinsChanged -= HandleCoinsChanged;
		
	    GPGManager.authenticationSucceededEvent -= cb_authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= cb_authenticationFailedEvent;
		GPGManager.licenseCheckFailedEvent -= cb_licenseCheckFailedEvent;
		GPGManager.userSignedOutEvent -= cb_userSignedOutEvent;	

        FacebookManager.sessionOpenedEvent -= cb_fb_sessionOpenedEvent;
        FacebookManager.loginFailedEvent -= cb_fb_loginFailedEvent;
	}
	
    /// <summary>
    /// All four Google callbacks ignore their arguments and redraw the buttons from the current
    /// sign-in state.
    /// </summary>
    void cb_authenticationSucceededEvent( string param )
    {
		affichage_des_boutons_ggs();
    }
		
    void cb_authenticationFailedEvent( string error )
    {
		affichage_des_boutons_ggs();
    }
		
    void cb_licenseCheckFailedEvent()
    {
		affichage_des_boutons_ggs();
    }
		
    void cb_userSignedOutEvent()
    {
		affichage_des_boutons_ggs();
    }
	
    void cb_fb_sessionOpenedEvent()
    {
        Debug.Log( "Successfully logged in to Facebook" );
    }


    void cb_fb_loginFailedEvent( P31Error error )
    {
        Debug.Log( "Facebook login failed: " + error.message );
    }

	// Update is called once per frame
	void Update ()
	{
		foreach(var me in gui_root.m_released)
		{
			switch(me.name)
			{
				default:
					break;
				// Play works in two presses: the first opens the tips frame, and the second closes
				// it and starts a game if the "tutorial" key is "skip", or the tutorial otherwise.
				case "bouton play":
					if(! UI.Item("cadre conseils").enabled)
					{
						UI.Item("cadre conseils").enabled = true;
					}
					else if(Game.Instance.m_account.get_key("tutorial")=="skip")
					{
						UI.Item("cadre conseils").enabled = false;
						
						Game.Instance.GameMode = EGameMode.game;
					}
					else
					{	
						UI.Item("cadre conseils").enabled = false;
						Game.Instance.GameMode = EGameMode.tutorial;
					}
					break;
				case "bouton shop":
					UI.GoPage("shop page", this);
					break;
				case "bouton options":
					UI.Item("options").enabled = true;
					break;
				case "argent plus":
					UI.GoPage("shop page", this);
					UI.Page("shop page").GetComponent<MenuShop>().CurrentProductCode = "coins super pack";
					break;
				// Buys a revival at once when the shop allows it, or else opens the shop on the
				// revival product. Either way it plays the money sound and redraws the counters.
				case "coeur plus":
					UIRootItem shopPage =UI.Page("shop page");
					MenuShop panel = shopPage.GetComponent<MenuShop>();
					Catalogue.Good revival = panel.trouve_good("revival");
				
					if(panel.canbuy(revival))
					{
						panel.buy(revival);					
					}
					else
					{
						panel.CurrentProductCode = "revival";
						UI.GoPage("shop page", this);
					}
					UISounds.Instance.play (UISounds.Snd.money);
					affichage_des_compteurs();
					break;
				case "LeaderBoardOn":
					PlayGameServices.showLeaderboards();
					break;
				case "AchievementOn":
					PlayGameServices.showAchievements();
					break;
				// Opens the Google request frame and closes the tips and options overlays, so it
				// is shown alone.
				case "ManetteAppelGoogle":
					UI.Item("CadreDemandeGoogle").enabled = true;
					UI.Item("cadre conseils").enabled = false;
					UI.Item("options").enabled = false;
					break;
				case "signin area":
					
					// The frame closes at once, and the sign-in result arrives later through the
					// callbacks, which redraw the buttons.
					PlayGameServices.authenticate();
					
					UI.Item("CadreDemandeGoogle").enabled = false;
					break;
				case "gconnect close":
					UI.Item("CadreDemandeGoogle").enabled = false;
					break;
				case "BoutonFacebookConnexion":
					Game.Instance.LinkToFacebook();
					break;
				case "BoutonFacebookRecommend":
					Game.Instance.FacebookRecommend();
					break;
			}
		}
	}
	
	void OnLevelWasLoaded(int level)
	{
		Debug.Log("level was loaded (home) level #"+level);
	}
}
