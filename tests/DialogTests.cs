using UnityEngine;
using Xunit;

public class DialogTests
{
	[Fact]
	public void MessageBoxShowsLinesAndButtonsAndHandsThePressedButton()
	{
		Scene.New();
		var game = Scene.Add<Game>("Game");
		var translate = Scene.Add<Translate>("Translate", null, t => t.m_translations = new[] { new TranslationTable { language = SystemLanguage.English, translations = new[] {
			new TranslationItem { name = "quit?", text = "Leave the ride?%Coins are kept" },
			new TranslationItem { name = "Yes", text = "YES" }, new TranslationItem { name = "No", text = "NO" } } } });
		var page = Scene.Page("HOME");
		var box = Scene.Page<UIDialog>("MessageBox");
		var area = Scene.Item<UIArea>("message area", box, 100, 100, 700, 300, false);
		var lines = new UIText[3];
		for (int i = 0; i < 3; ++i) lines[i] = Scene.Item<UIText>("line " + i, area, 0, 40 * i, clickable: false);
		var left = Scene.Item<UIImage>("button left", box, 100, 450);
		var right = Scene.Item<UIImage>("button right", box, 600, 450);
		var center = Scene.Item<UIImage>("button center", box, 350, 450);
		var leftText = Scene.Item<UIText>("button text", left, 0, 0, clickable: false);
		var rightText = Scene.Item<UIText>("button text", right, 0, 0, clickable: false);
		Scene.Activate(game, translate, page, box);
		UI.GoPage("HOME");
		Scene.Frames(2);

		UIDialog.RetButton? pressed = null;
		UIDialog.Instance.ShowMessage("quit?", "Yes", "No", b => pressed = b);
		Scene.Frames(2);
		Assert.Equal(new[] { "Leave the ride?", "Coins are kept", "" }, System.Array.ConvertAll(lines, l => l.m_text));
		Assert.Equal("YES", leftText.m_text);
		Assert.Equal("NO", rightText.m_text);
		Assert.True(left.enabled && right.enabled);
		Assert.False(center.enabled);
		Assert.True(box.HasFocus);

		Scene.Click(right);
		Scene.Frames(1);
		Assert.Equal(UIDialog.RetButton.Right, pressed);
		Assert.False(box.enabled);
		Assert.True(page.HasFocus);
	}
}
