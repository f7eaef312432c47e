/*
 * Drives the shop through menu clicks on a scene that Open builds: a home page, the game, and a
 * shop page tied to that game, all activated with a HUD page. Each test first sets account state
 * directly, such as markers, coins or the current product code. It then clicks named items and
 * checks the product labels, which arrows and buttons are visible, and the bike the game equips
 * and shows. Every test ends with Menus.NoErrors so that anything logged as an error during the
 * clicks fails it.
 */
using UnityEngine;
using Xunit;

// The shop as the menus open it (beyond ShopTests): arrows, requirements, equipping, mission unlocks, the way back.
public class ShopMenuTests
{
	/// <summary>
	/// Scene.New runs first so no earlier test's objects survive. The shop is built after the game
	/// because Menus.Shop takes it. One frame runs after activation so every page is started before
	/// the first click.
	/// </summary>
	static (Game, UIRootItem, UIRootItem) Open()
	{
		Scene.New();
		var home = Menus.Home();
		var game = Menus.Game();
		var shop = Menus.Shop(game);
		Scene.Activate(home, shop, Scene.Page("HudMenu"));
		Scene.Frames(1);
		return (game, home, shop);
	}

	[Fact]
	public void ShopOpenedFromHomeBrowsesEquipsAndGoesBack()
	{
		var (game, home, shop) = Open();
		// Marking wipe5 as owned makes the shop offer BoutonEquipShop rather than an unlock when
		// it reaches Wipe 5.
		game.m_account.set_marker("wipe5");
		Menus.Click("bouton shop");
		Assert.True(shop.HasFocus);
		Assert.Equal("Wipe 3", Menus.Text("nom"));
		// The first bike of the list has no left arrow.
		Assert.False(Menus.Get("FlecheGaucheShop").Visible);
		Menus.Click("FlecheDroiteShop");
		Assert.Equal("Wipe 5", Menus.Text("nom"));
		Assert.True(Menus.Get("FlecheGaucheShop").Visible);
		// Browsing to a bike does not change what is ridden; only the equip click below does.
		Assert.Equal(EBikeAppearance.wipe3, game.BikeVisual);
		Menus.Click("BoutonEquipShop");
		Assert.Equal("wipe5", game.BikeEquipment);
		Assert.Equal(EBikeAppearance.wipe5, game.BikeVisual);
		Assert.Equal("BikeWipe5_Cadre", Menus.Get<BikeAppearance>("Bike Appearance").m_Opaque1.mainTexture.name);
		Assert.False(Menus.Get("BoutonEquipShop").Visible);
		// Four more right clicks reach the last bike, where the right arrow hides; one click back
		// lands on the one before it.
		for (int i = 0; i < 4; ++i) Menus.Click("FlecheDroiteShop");
		Assert.Equal("Subsin Klassik", Menus.Text("nom"));
		Assert.False(Menus.Get("FlecheDroiteShop").Visible);
		Menus.Click("FlecheGaucheShop");
		Assert.Equal("Subsin Nuggets", Menus.Text("nom"));

		Menus.Click("BoutonTricks");
		for (int i = 0; i < 3; ++i) Menus.Click("FlecheDroiteShop");
		Assert.Equal("Superman", Menus.Text("nom"));
		// The locked trick shows its requirement in the first description line and only the grey
		// unlock button.
		Assert.Equal(("You need Wipe 7/Subsin Klassik", ""), (Menus.Text("description 1"), Menus.Text("description 2")));
		Assert.True(Menus.Get("BoutonUnlockShopGris").Visible);
		Assert.False(Menus.Get("BoutonUnlockShop").Visible);

		Menus.Click("QuitShop");
		// A frame runs before the checks so that focus has moved back to the home page.
		Scene.Frames(1);
		Assert.True(home.HasFocus);
		Assert.False(shop.enabled);
		Menus.NoErrors();
	}

	// a bike bought in the shop is the one shown and ridden from the next ride, as one equipped
	[Fact]
	public void BoughtBikeIsTheOneOfTheNextRide()
	{
		var (game, home, shop) = Open();
		// The shop tests' catalogue prices Wipe 5 at 1,000, so this balance covers exactly one
		// right-arrow purchase.
		game.m_account.Coins = 1000;
		Menus.Click("bouton shop");
		Menus.Click("FlecheDroiteShop");
		Menus.Click("BoutonUnlockShop");
		Assert.Equal("wipe5", game.BikeEquipment);
		Menus.Click("QuitShop");
		// The bike is checked after switching to game mode, since that is when a ride starts.
		game.GameMode = EGameMode.game;
		Assert.Equal(EBikeAppearance.wipe5, game.BikeVisual);
		Assert.Equal(EBikeAppearance.wipe5, Menus.Get<BikeAppearance>("Bike Appearance").Appearance);
		Menus.NoErrors();
	}

	// "unlock N" finishes mission N of the set, once, and the shop then greys it out
	[Fact]
	public void UnlockFinishesItsMissionOnce()
	{
		var (game, home, shop) = Open();
		// 1,200 coins minus the 500 this unlock costs leaves the 700 asserted after the click.
		game.m_account.Coins = 1200;
		Menus.Click("bouton shop");
		// Setting CurrentProductCode jumps straight to the product without browsing with the
		// arrows.
		shop.GetComponent<MenuShop>().CurrentProductCode = "unlock 2";
		Assert.Equal("Catch 200 coins", Menus.Text("description 1"));
		Menus.Click("BoutonUnlockShop");
		// mission_finished takes a zero-based index, so "unlock 2" finishes index 1 and no other.
		Assert.True(game.mission_finished(1));
		Assert.False(game.mission_finished(0) || game.mission_finished(2));
		// The mission's measure is set to its target, the 200 coins named in its description.
		Assert.Equal(200, game.m_account.m_missionstate.missionMeasure2);
		Assert.Equal(700u, game.m_account.Coins);
		Assert.False(Menus.Get("BoutonUnlockShop").Visible);
		Assert.True(Menus.Get("BoutonUnlockShopGris").Visible);
		// Once its mission is finished, the same product can no longer be bought, while the next
		// unlock still can.
		Assert.False(shop.GetComponent<MenuShop>().canbuy(game.find_good("unlock 2")));
		Assert.True(shop.GetComponent<MenuShop>().canbuy(game.find_good("unlock 3")));
		Menus.NoErrors();
	}
}
