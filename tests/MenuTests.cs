/*
 * Builds menu pages that hold only the items their scripts look up, then drives them as a player
 * would, through clicks and game-mode changes. Menus places each item in its own screen cell. It
 * builds the HOME and shop pages, Game with its UI sounds, and the bike appearance, and it offers
 * name lookups and a log check. MenuTests covers the home buttons, the tips panel, the pause panel
 * and the end of a ride. Setup order matters: HOME is built before Game, and Dispose removes any
 * MenuHome left behind. Each test ends with NoErrors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The menu pages with just the items their scripts look up; every item has its own place on the 960x640 screen.
static class Menus
{
	/// <summary>
	/// Next free cell for At; Home and Shop reset it to 0, so each page starts filling from the
	/// top-left.
	/// </summary>
	static int s_slot;

	public static T At<T>(string name, Component parent, bool clickable = true) where T : UIBaseItem
	{
		// Eight cells to a row, each 120 px wide and 45 px tall: the tenth item (i = 9) lands at
		// (120, 45), and the 100x40 items never overlap their neighbours.
		int i = s_slot++;
		return Scene.Item<T>(name, parent, i % 8 * 120, i / 8 * 45, 100, 40, clickable);
	}

	// a container at the page's origin, shown or hidden as the scene starts
	public static T Panel<T>(string name, Component parent, bool shown = true) where T : UIBaseItem
	{
		var p = Scene.Item<T>(name, parent, 0, 0, 10, 10, false);
		p.enabled = shown;
		return p;
	}

	static void Buttons(Component parent, params string[] names) { foreach (var n in names) At<UIArea>(n, parent); }
	static void Texts(Component parent, params string[] names) { foreach (var n in names) At<UIText>(n, parent, false); }

	// made before Game, so that a reset destroys it while Game still stands (MenuHome.OnDestroy reads the account);
	// or onto the ride's HOME page, then destroyed by the test class (below)
	public static UIRootItem Home(UIRootItem page = null)
	{
		s_slot = 0;
		// With a page passed in, the items go onto that existing page, as the end-of-ride test
		// does with the ride's HOME.
		page = page ?? Scene.Page("HOME");
		Texts(page, "coeur amount", "argent amount", "grade", "my best score");
		Buttons(page, "bouton play", "bouton shop", "argent plus", "coeur plus", "ManetteAppelGoogle", "SupportGGSDeconnecte", "BoutonFacebookRecommend");
		var ggs = Panel<UIArea>("SupportGGS", page);
		Buttons(ggs, "LeaderBoardOn", "AchievementOn");
		Buttons(Panel<UIArea>("CadreDemandeGoogle", page, false), "signin area");
		Panel<UIArea>("options", page, false);
		var tips = Panel<UIArea>("cadre conseils", page, false);
		tips.gameObject.AddComponent<MenuConseils>();
		// Each tip panel holds one count text, which the tips test reads by its full path.
		for (int i = 1; i <= 4; ++i) Texts(Panel<UIArea>("conseil " + i, tips), "count");
		Buttons(tips, "BoutonAchat1", "BoutonAchat2", "BoutonAchat3", "BoutonAchat4", "BoutonQuit conseils");
		Panel<UIArea>("cadreDebutPartie", page);
		var last = Panel<UIImage>("cadreFinPartie", page, false);
		last.gameObject.AddComponent<MenuLastPerformance>();
		Texts(last, "final distance", "grabbed coins");
		for (int i = 1; i <= 3; ++i) { At<UIImage>("Checked " + i, last, false); At<UIArea>("plus " + i, last); }
		page.gameObject.AddComponent<MenuHome>();
		// rebuild_list runs once every item is in place, as the pause test also does after adding
		// its buttons.
		page.rebuild_list();
		return page;
	}

	// Game and Translate with the shipped data, and the UI sounds
	public static Game Game()
	{
		var game = Scene.Game();
		var sounds = Scene.Add<UISounds>("UISounds");
		sounds.gameObject.AddComponent<AudioSource>();
		Scene.Activate(game, sounds);
		return game;
	}

	// nothing threw (logged errors are allowed: a test may load a second Translate)
	public static void NoErrors()
	{
		// A line counts as an error when it starts a logged exception or is a stack frame with a
		// source location; plain logged errors match neither pattern.
		var errors = System.Array.FindAll(Scene.Log.ToString().Split('\n'), l => l.StartsWith("Exception:") || l.StartsWith("   at ") && l.Contains(" in "));
		Assert.True(errors.Length == 0, string.Join("\n", errors));
	}

	// the shop page, its camera, its models and the bike appearance (Look), all active
	public static UIRootItem Shop(Game game)
	{
		s_slot = 0;
		var page = Scene.Page("shop page");
		page.gameObject.AddComponent<MenuShop>();
		Texts(page, "account", "price", "nom", "description 1", "description 2");
		At<UIImage>("product icon", page, false);
		At<UIImage>("price coin icon", page, false);
		At<UIArea>("product renderer", page, false);
		Buttons(page, "FlecheGaucheShop", "FlecheDroiteShop", "BoutonUnlockShopGris", "BoutonUnlockShop", "BoutonGetShop", "BoutonEquipShop",
			"BoutonBMX", "BoutonTricks", "BoutonRiders", "BoutonPowers", "BoutonCoins", "QuitShop");
		var camera = Scene.Add<Camera>("ShopCamera");
		var models = Scene.Object("ShopObjects");
		foreach (var m in game.m_shopModels)
			if (models.transform.Find(m.model) == null) Scene.Object(m.model, models.transform).AddComponent<Animation>();
		Scene.Activate(camera, models.transform, Look());
		return page;
	}

	// the bike appearance: its materials, a frame and a wheel texture per bike, a texture per rider body; inactive
	public static BikeAppearance Look()
	{
		return Scene.Add<BikeAppearance>("Bike Appearance", null, ba => {
			// Every material is a copy of one material built on the Diffuse shader.
			ba.m_Opaque1 = new Material(Shader.Find("Diffuse")); ba.m_Transparent1 = new Material(ba.m_Opaque1); ba.m_Wheel1 = new Material(ba.m_Opaque1);
			ba.m_Opaque2 = new Material(ba.m_Opaque1); ba.m_Transparent2 = new Material(ba.m_Opaque1); ba.m_Wheel2 = new Material(ba.m_Opaque1);
			ba.m_BodyMaterial = new Material(ba.m_Opaque1);
			var names = new[] { "BikeWipe3", "BikeWipe5", "BikeWipe7", "Subsin_Tasty", "Subsin_Nuggets", "Subsin_Klassik" };
			ba.m_Textures = new Texture2D[12];
			// Two textures per name, the frame at even indexes and the wheel at odd ones: index 5
			// gives 5 / 2 = 2 and 5 % 2 = 1, so it is BikeWipe7_Wheel.
			for (int i = 0; i < 12; ++i) ba.m_Textures[i] = new Texture2D(1, 1) { name = names[i / 2] + (i % 2 == 0 ? "_Cadre" : "_Wheel") };
			ba.m_BodyTextures = new Texture2D[4];
			// Body textures are named after the first four EBikerBody values.
			for (int i = 0; i < 4; ++i) ba.m_BodyTextures[i] = new Texture2D(1, 1) { name = ((EBikerBody)i).ToString() };
		});
	}

	public static T Get<T>(string name) where T : Component { return UI.Item<T>(name); }
	public static UIBaseItem Get(string name) { return UI.Item(name); }
	public static string Text(string name) { return UI.Item<UIText>(name).m_text; }
	// the page is drawn (its items placed) before the player clicks
	public static void Click(string name) { Scene.Frames(1); Scene.Click(UI.Item(name)); }
}

public class MenuTests : System.IDisposable
{
	// HOME goes while Game stands
	public void Dispose()
	{
		// DestroyImmediate removes the object at once rather than at the end of the frame, before
		// the next test builds its scene.
		foreach (var h in Object.FindObjectsOfType<MenuHome>()) Object.DestroyImmediate(h.gameObject);
	}

	[Fact]
	public void HomeShowsTheAccountAndItsButtonsLeadOn()
	{
		Scene.New();
		var home = Menus.Home();
		var hud = Scene.Page("HudMenu");
		var game = Menus.Game();
		var shop = Menus.Shop(game);
		Scene.Activate(home, hud, shop);
		Scene.Frames(2);
		Assert.True(home.HasFocus);
		// A new account shows 3 hearts, no coins, and a grade and best score of 0.
		Assert.Equal(new[] { "3", "0", "0", "0" }, new[] { Menus.Text("coeur amount"), Menus.Text("argent amount"), Menus.Text("grade"), Menus.Text("my best score") });
		Assert.True(Menus.Get("cadreDebutPartie").enabled);
		Assert.False(Menus.Get("cadreFinPartie").enabled);

		// With no coins, coeur plus opens the shop on the revival product and argent plus opens it
		// on the coins pack.
		Menus.Click("coeur plus");
		Assert.True(shop.HasFocus);
		Assert.Equal("revival", shop.GetComponent<MenuShop>().CurrentProductCode);
		Menus.Click("QuitShop");
		Scene.Frames(1);
		Assert.True(home.HasFocus);
		Menus.Click("argent plus");
		Assert.True(shop.HasFocus);
		Assert.Equal("coins super pack", shop.GetComponent<MenuShop>().CurrentProductCode);
		Menus.Click("QuitShop");
		Scene.Frames(1);

		// With 300 coins the heart is bought on the spot, leaving 4 hearts and 50 coins, so a
		// heart costs 250 here.
		game.m_account.Coins = 300;
		Menus.Click("coeur plus");
		Assert.True(home.HasFocus);
		Assert.Equal("4", Menus.Text("coeur amount"));
		Assert.Equal("50", Menus.Text("argent amount"));

		// The first press of play opens the tips panel and the second starts the ride; the ride is
		// the tutorial until the tutorial key is set to skip.
		Menus.Click("bouton play");
		Assert.True(Menus.Get("cadre conseils").enabled);
		Menus.Click("bouton play");
		Assert.Equal(EGameMode.tutorial, game.GameMode);
		Assert.True(hud.HasFocus);
		game.GameMode = EGameMode.menu;
		game.m_account.set_key("tutorial", "skip");
		Scene.Frames(1);
		Menus.Click("bouton play");
		Menus.Click("bouton play");
		Assert.Equal(EGameMode.game, game.GameMode);
		game.GameMode = EGameMode.menu;
		Scene.Frames(1);

		// Signing in through the prompt turns on the services panel with its leaderboard and
		// achievement buttons.
		Assert.False(Menus.Get("SupportGGS").Visible);
		Menus.Click("ManetteAppelGoogle");
		Menus.Click("signin area");
		Assert.True(PlayGameServices.isSignedIn());
		Assert.True(Menus.Get("SupportGGS").enabled);
		Menus.Click("LeaderBoardOn");
		Assert.Equal("leaderboards", PlayGameServices.shownView);
		Menus.Click("AchievementOn");
		Assert.Equal("achievements", PlayGameServices.shownView);
		int posts = Facebook.instance.posts.Count;
		Menus.Click("BoutonFacebookRecommend");
		// After three frames there must be exactly one more post and the fb_recommended marker
		// must be set.
		Scene.Frames(3);
		Assert.Equal(posts + 1, Facebook.instance.posts.Count);
		Assert.True(game.m_account.test_marker("fb_recommended"));
		Menus.NoErrors();
	}

	[Fact]
	public void TipsCountThePowersAndBuyOneOrOpenTheShopOnIt()
	{
		Scene.New();
		var home = Menus.Home();
		var game = Menus.Game();
		var shop = Menus.Shop(game);
		Scene.Activate(home, shop);
		// Teleport is set to 5, and the other tips show 3, the count a new account has.
		game.m_account.set_counter("teleport", 5);
		game.m_account.Coins = 150;
		Menus.Click("bouton play");
		string[] counts() { return System.Array.ConvertAll(new[] { 1, 2, 3, 4 }, i => Menus.Text("HOME/cadre conseils/conseil " + i + "/count")); }
		Assert.Equal(new[] { "3", "3", "5", "3" }, counts());

		// With 150 coins the first tip buys a booster for 100 and stays on HOME; with 50 left, the
		// next press opens the shop on the booster instead, and the count stays at 4.
		Menus.Click("BoutonAchat1");
		Assert.Equal(new[] { "4", "3", "5", "3" }, counts());
		Assert.Equal(50u, game.m_account.Coins);
		Assert.True(home.HasFocus);
		Menus.Click("BoutonAchat1");
		Assert.True(shop.HasFocus);
		Assert.Equal("booster", shop.GetComponent<MenuShop>().CurrentProductCode);
		Assert.Equal(4, game.m_account.get_counter("booster"));
		Menus.Click("QuitShop");
		Menus.Click("BoutonQuit conseils");
		Assert.False(Menus.Get("cadre conseils").enabled);
		Menus.NoErrors();
	}

	[Fact]
	public void PauseShowsTheMissionsResumesQuitsUnscoredOrRestartsTheTutorial()
	{
		var r = Ride.Build();
		var pause = r.Item<UIArea>("CadrePause");
		Scene.Item<UIArea>("pause bouton gauche", pause, 0, 300);
		Scene.Item<UIArea>("start bouton tutorial", pause, 300, 300);
		pause.rebuild_list();
		var ms = r.game.m_account.m_missionstate;
		// Coins 200 of 200 gives 100% with its check mark, and tricks 5 of 10 gives 50%; one
		// barspin during the ride later brings it to 60%.
		ms.missionMeasure1 = 250; ms.missionMeasure2 = 200; ms.missionMeasure3 = 5;
		r.game.GameMode = EGameMode.game;
		Scene.Frames(1);
		Assert.True(pause.enabled && r.game.Pause);
		Assert.Equal(new[] { "Ride 500 m in one ride", "", "Catch 200 coins", "", "Do 10 tricks", "" }, System.Array.ConvertAll(
			new[] { "1 - line 1", "1 - line 2", "2 - line 1", "2 - line 2", "3 - line 1", "3 - line 2" }, l => r.Item<UIText>("Def mission" + l).m_text));
		Assert.Equal(new[] { "0%", "100%", "50%" }, new[] { 1, 2, 3 }.Select(i => r.Item<UIText>("mission ratio " + i).m_text));
		Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 3 }.Select(i => r.Item<UIImage>("Checked " + i + " pause").enabled));

		r.Click("pause close");
		Assert.False(pause.enabled || r.game.Pause);
		Assert.True(r.Until(() => r.bike.distance_atteinte > 20));
		r.game.cb_mission_stunt("barspin");
		r.Click("pause");
		Assert.True(pause.enabled && r.game.Pause);
		Assert.Equal("60%", r.Item<UIText>("mission ratio 3").m_text);
		// The left pause button quits to the menu unscored: coins, the last-grabbed count (-1) and
		// distance all reset, and the stunt mission falls back from 60 to 50, dropping the barspin
		// counted in this ride.
		r.Click("pause bouton gauche");
		Assert.Equal(EGameMode.menu, r.game.GameMode);
		Assert.True(r.home.HasFocus);
		Assert.Equal((0u, -1, 0), (r.game.m_account.Coins, r.game.m_last_coins_grabbed, r.game.m_account.m_score.distance));
		Assert.Equal(0, r.bike.distance_atteinte);
		Assert.Equal(50, r.game.mission_ratio(2));

		r.game.m_account.set_key("tutorial", "skip");
		r.game.GameMode = EGameMode.game;
		Scene.Frames(1);
		// Restarting the tutorial from the pause clears the skip key and closes the pause.
		r.Click("start bouton tutorial");
		Assert.Equal(EGameMode.tutorial, r.game.GameMode);
		Assert.Equal("", r.game.m_account.get_key("tutorial"));
		Assert.False(pause.enabled || r.game.Pause);
		Menus.NoErrors();
	}

	[Fact]
	public void EndOfRideKeepsItsCoinsAndScoresAndHomeShowsTheLastRide()
	{
		var r = Ride.Build();
		var home = Menus.Home(r.home);
		var shop = Menus.Shop(r.game);
		Scene.Activate(shop);
		var a = r.game.m_account;
		a.Coins = 1000;
		// The best score is 60 days old, the week score 8 days old and the month score from today;
		// the ride of d m is expected to replace the best and week scores but keep the month's
		// 350.
		a.m_best_score = new Stockage.Score { distance = 30, record_date = System.DateTime.UtcNow.AddDays(-60) };
		a.m_score_week = new Stockage.Score { distance = 900, record_date = System.DateTime.UtcNow.AddDays(-8) };
		a.m_score_month = new Stockage.Score { distance = 350, record_date = System.DateTime.UtcNow };
		Scene.Frames(1);
		r.Start(EGameMode.game);
		Assert.True(r.Until(() => r.bike.distance_atteinte >= 40));
		r.game.Pause = true;
		Scene.Frames(1);
		r.game.cb_mission_move(500);
		r.bike.grabbed_coins = 57;
		int d = r.bike.distance_atteinte;
		r.bike.endgame(true);
		r.game.GameMode = EGameMode.menu;	// as the revival state does once the player takes none
		Scene.Frames(1);
		// 1000 coins plus the 57 grabbed.
		Assert.Equal((1057u, 57), (a.Coins, r.game.m_last_coins_grabbed));
		Assert.Equal((d, d, d, 350), (a.m_score.distance, a.m_best_score.distance, a.m_score_week.distance, a.m_score_month.distance));
		Assert.Equal(500, a.m_missionstate.missionMeasure1);

		Assert.True(home.HasFocus);
		Assert.True(Menus.Get("cadreFinPartie").enabled);
		Assert.False(Menus.Get("cadreDebutPartie").enabled);
		// The coin total is shown with a thousands separator, as 1,057.
		Assert.Equal((d + " m", "57", "1,057", d.ToString()), (Menus.Text("final distance"), Menus.Text("grabbed coins"), Menus.Text("argent amount"), Menus.Text("my best score")));
		// After cb_mission_move(500), mission 1 shows its check and no plus button, while missions
		// 2 and 3 show a plus button instead.
		Assert.Equal(new[] { true, false, false, false, true, true }, new[] { "Checked 1", "Checked 2", "Checked 3", "plus 1", "plus 2", "plus 3" }.Select(n => Menus.Get(n).enabled));
		// plus 2 opens the shop on unlocking mission 2; buying it costs 500, leaving 557, and HOME
		// then shows mission 2 as checked.
		Menus.Click("plus 2");
		Assert.True(shop.HasFocus);
		Assert.Equal("unlock 2", shop.GetComponent<MenuShop>().CurrentProductCode);
		Menus.Click("BoutonUnlockShop");
		Menus.Click("QuitShop");
		Scene.Frames(1);
		Assert.True(home.HasFocus);
		Assert.True(Menus.Get("Checked 2").enabled && !Menus.Get("plus 2").enabled);
		Assert.Equal("557", Menus.Text("argent amount"));
		Menus.NoErrors();
	}
}
