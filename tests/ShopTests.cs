using UnityEngine;
using Xunit;

// The shop on the shipped catalogue (data/Game.json), driven by clicks.
public class ShopTests
{
	Stockage.Account account;
	UIText coins, name, price, desc1;

	// the shop page of the menu tests, the shipped data, the page in focus
	void Open(uint money)
	{
		Scene.New();
		var game = Menus.Game();
		Scene.Activate(Menus.Shop(game));
		Scene.Frames(1);
		account = game.m_account;
		account.Coins = money;
		UI.GoPage("shop page");
		Scene.Frames(1);
		coins = Menus.Get<UIText>("account");
		name = Menus.Get<UIText>("nom");
		price = Menus.Get<UIText>("price");
		desc1 = Menus.Get<UIText>("description 1");
	}

	static bool Shown(string item) { return UI.Item(item).Visible; }
	/// <summary>
	/// For example, 1000 gives "1,000" and 0 gives "0".
	/// </summary>
	static string N(int n) { return string.Format("{0:#,#0}", n); }

	[Fact]
	public void BrowseBuyABikeRefuseOneTooDearAndACoinPackStaysUnpaid()
	{
		Open(1000);
		Assert.Equal(("Wipe 3", "Free", N(1000)), (name.m_text, price.m_text, coins.m_text));
		// With Wipe 3 already owned and ridden, there is neither a buy button nor an equip button.
		Assert.False(Shown("BoutonUnlockShop") || Shown("BoutonUnlockShopGris") || Shown("BoutonEquipShop"));	// owned and ridden

		Menus.Click("BoutonTricks");
		Assert.Equal(("Bar spin", "300", "Shake on the ground"), (name.m_text, price.m_text, desc1.m_text));
		Assert.False(Shown("FlecheGaucheShop"));
		Assert.True(Shown("FlecheDroiteShop"));

		Menus.Click("BoutonBMX");
		Menus.Click("FlecheDroiteShop");
		Assert.Equal(("Wipe 5", N(1000)), (name.m_text, price.m_text));
		Assert.True(Shown("BoutonUnlockShop"));
		Menus.Click("BoutonUnlockShop");
		// Spending exactly the whole balance leaves 0. The bike is marked owned and becomes the
		// ridden one.
		Assert.Equal(0u, account.Coins);
		Assert.True(account.test_marker("wipe5"));
		Assert.Equal("wipe5", account.get_key("bike"));
		Assert.Equal("0", coins.m_text);
		Assert.False(Shown("BoutonUnlockShop"));

		Menus.Click("FlecheDroiteShop");
		Assert.Equal(("Wipe 7", N(2500)), (name.m_text, price.m_text));
		Menus.Click("BoutonUnlockShop");	// too dear: the coin packs instead
		Assert.False(account.test_marker("wipe7"));
		Assert.Equal(("20,000 coins", "---"), (name.m_text, price.m_text));
		Assert.True(Shown("BoutonGetShop"));

		Menus.Click("BoutonGetShop");	// the billing stand-in answers unpaid
		Assert.Equal(0u, account.Coins);
		// An unpaid purchase credits nothing and records nothing.
		Assert.Empty(GoogleIAB.purchases);
		Assert.Equal("0", coins.m_text);

		GoogleIAB.payNextPurchase();	// a test's own call: this one is paid
		Menus.Click("BoutonGetShop");
		Assert.Equal(20000u, account.Coins);
		Assert.Equal(N(20000), coins.m_text);
		// purchases is static, so later tests would see this purchase if it were left.
		GoogleIAB.purchases.Clear();
	}

	// coins magnet is a power kept for good: bought, it must leave the rider as it is
	[Fact]
	public void PowerKeptForGoodLeavesTheRider()
	{
		Open(5000);
		Menus.Click("BoutonPowers");
		Assert.Equal("Booster", name.m_text);
		UI.Page("shop page").GetComponent<MenuShop>().CurrentProductCode = "coins magnet";
		Menus.Click("BoutonGetShop");
		Assert.True(account.test_marker("coins magnet"));
		// The magnet costs 3000.
		Assert.Equal(2000u, account.Coins);
		Assert.Equal("rider body white", account.get_key("rider"));
	}

	// a power whose marker has no "=N" (or no marker at all) is worth one
	[Fact]
	public void PowerWithoutMarkerCountsOne()
	{
		Open(5000);
		Game.Instance.find_good("booster").markerName = null;
		int owned = account.get_counter("booster");
		UI.Page("shop page").GetComponent<MenuShop>().CurrentProductCode = "booster";
		Menus.Click("BoutonGetShop");
		Assert.Equal(owned + 1, account.get_counter("booster"));
		// A single booster costs 100.
		Assert.Equal(4900u, account.Coins);
	}
}
