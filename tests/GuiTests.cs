/*
 * Checks that a click is released only on the item under the mouse, so a click on empty space
 * releases nothing. It also checks that GoPage moves focus to the shop page and disables HOME, and
 * that GoBack restores HOME.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GuiTests
{
	[Fact]
	public void ClickReleasesTheItemUnderTheMouseAndPagesSwitch()
	{
		Scene.New();
		var home = Scene.Page("HOME");
		var play = Scene.Item<UIArea>("bouton play", home, 100, 100);
		var shop = Scene.Page("shop page");
		var quit = Scene.Item<UIArea>("QuitShop", shop, 800, 500);
		Scene.Activate(home, shop);
		UI.GoPage("HOME");
		Scene.Frames(2);
		Assert.True(home.HasFocus);

		Scene.Click(play);
		Assert.Equal(new List<UIBaseItem> { play }, home.m_released);
		Scene.Click(new Vector2(500, 20));
		Assert.Empty(home.m_released);

		UI.GoPage("shop page", play);
		Scene.Frames(2);
		Assert.True(shop.HasFocus);
		Assert.False(home.enabled);
		Scene.Click(quit);
		Assert.Contains(quit, shop.m_released);

		UI.GoBack(quit);
		Scene.Frames(1);
		Assert.True(home.HasFocus);
		Assert.False(shop.enabled);
	}
}
