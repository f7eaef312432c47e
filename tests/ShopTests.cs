using UnityEngine;
using Xunit;

// The shop on the shipped catalogue (data/Game.json), driven by clicks.
public class ShopTests
{
	Stockage.Account account;
	UIText coins, name, price, desc1;

	// the items MenuShop looks up, the shop camera, the shop objects and the bike appearance; the page in focus
	void Open(uint money)
	{
		Scene.New();
		var game = Scene.Game();
		var page = Scene.Page("shop page");
		page.gameObject.AddComponent<MenuShop>();
		coins = Scene.Item<UIText>("account", page, 10, 10, clickable: false);
		name = Scene.Item<UIText>("nom", page, 10, 60, clickable: false);
		price = Scene.Item<UIText>("price", page, 10, 110, clickable: false);
		desc1 = Scene.Item<UIText>("description 1", page, 10, 160, clickable: false);
		Scene.Item<UIText>("description 2", page, 10, 210, clickable: false);
		Scene.Item<UIImage>("product icon", page, 500, 10, clickable: false);
		Scene.Item<UIImage>("price coin icon", page, 500, 60, clickable: false);
		Scene.Item<UIArea>("product renderer", page, 500, 110, clickable: false);
		string[] buttons = { "BoutonBMX", "BoutonTricks", "BoutonPowers", "BoutonCoins", "FlecheGaucheShop", "FlecheDroiteShop",
			"BoutonUnlockShop", "BoutonUnlockShopGris", "BoutonGetShop", "BoutonEquipShop" };
		for (int i = 0; i < buttons.Length; ++i) Scene.Item<UIArea>(buttons[i], page, 10 + 150 * (i % 6), 400 + 100 * (i / 6));
		new GameObject("ShopCamera", typeof(Camera));
		var objects = new GameObject("ShopObjects");
		foreach (string model in new[] { "wipe", "subsin", "rider" }) new GameObject(model).transform.parent = objects.transform;
		var looks = Scene.Add<BikeAppearance>("Bike Appearance", null, b => {
			b.m_Opaque1 = new Material(Shader.Find("Diffuse")); b.m_Transparent1 = new Material(b.m_Opaque1); b.m_Wheel1 = new Material(b.m_Opaque1);
			b.m_Opaque2 = new Material(b.m_Opaque1); b.m_Transparent2 = new Material(b.m_Opaque1); b.m_Wheel2 = new Material(b.m_Opaque1);
			var textures = new System.Collections.Generic.List<Texture2D>();
			foreach (string bike in new[] { "BikeWipe3", "BikeWipe5", "BikeWipe7", "Subsin_Tasty", "Subsin_Nuggets", "Subsin_Klassik" })
				foreach (string part in new[] { "_Cadre", "_Wheel" }) textures.Add(new Texture2D(1, 1) { name = bike + part });
			b.m_Textures = textures.ToArray();
		});
		Scene.Activate(game, page, looks);
		Scene.Frames(1);
		account = game.m_account;
		account.Coins = money;
		UI.GoPage("shop page");
		Scene.Frames(1);
	}

	static void Click(string item) { Scene.Click(UI.Item(item)); Scene.Frames(1); }
	static bool Shown(string item) { return UI.Item(item).Visible; }
	static string N(int n) { return string.Format("{0:#,#0}", n); }

	[Fact]
	public void BrowseBuyABikeRefuseOneTooDearAndACoinPackStaysUnpaid()
	{
		Open(1000);
		Assert.Equal(("Wipe 3", "Free", N(1000)), (name.m_text, price.m_text, coins.m_text));
		Assert.False(Shown("BoutonUnlockShop") || Shown("BoutonUnlockShopGris") || Shown("BoutonEquipShop"));	// owned and ridden

		Click("BoutonTricks");
		Assert.Equal(("Bar spin", "300", "Shake on the ground"), (name.m_text, price.m_text, desc1.m_text));
		Assert.False(Shown("FlecheGaucheShop"));
		Assert.True(Shown("FlecheDroiteShop"));

		Click("BoutonBMX");
		Click("FlecheDroiteShop");
		Assert.Equal(("Wipe 5", N(1000)), (name.m_text, price.m_text));
		Assert.True(Shown("BoutonUnlockShop"));
		Click("BoutonUnlockShop");
		Assert.Equal(0u, account.Coins);
		Assert.True(account.test_marker("wipe5"));
		Assert.Equal("wipe5", account.get_key("bike"));
		Assert.Equal("0", coins.m_text);
		Assert.False(Shown("BoutonUnlockShop"));

		Click("FlecheDroiteShop");
		Assert.Equal(("Wipe 7", N(2500)), (name.m_text, price.m_text));
		Click("BoutonUnlockShop");	// too dear: the coin packs instead
		Assert.False(account.test_marker("wipe7"));
		Assert.Equal(("20,000 coins", "---"), (name.m_text, price.m_text));
		Assert.True(Shown("BoutonGetShop"));

		Click("BoutonGetShop");	// the billing stand-in answers unpaid
		Assert.Equal(0u, account.Coins);
		Assert.Empty(GoogleIAB.purchases);
		Assert.Equal("0", coins.m_text);
	}

	// coins magnet is a power kept for good: bought, it must leave the rider as it is
	[Fact]
	public void PowerKeptForGoodLeavesTheRider()
	{
		Open(5000);
		Click("BoutonPowers");
		Assert.Equal("Booster", name.m_text);
		UI.Page("shop page").GetComponent<MenuShop>().CurrentProductCode = "coins magnet";
		Click("BoutonGetShop");
		Assert.True(account.test_marker("coins magnet"));
		Assert.Equal(2000u, account.Coins);
		Assert.Equal("rider body white", account.get_key("rider"));
	}
}
