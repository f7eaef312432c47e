/*
 * Drives a message box through the UI and checks what it shows and returns. The translated message
 * is split at each '%' across the message-area lines, and the two button labels are translated.
 * The pressed button reaches the callback once the box closes and focus returns to the page. A
 * second message with more parts than lines is expected to show only its first three parts.
 */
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
			new TranslationItem { name = "long", text = "1%2%3%4%5" },
			new TranslationItem { name = "Yes", text = "YES" }, new TranslationItem { name = "No", text = "NO" } } } });
		var page = Scene.Page("HOME");
		var box = Scene.MessageBox();
		Scene.Activate(game, translate, page, box);
		UI.GoPage("HOME");
		Scene.Frames(2);
		var lines = UI.Item("MessageBox/message area").GetComponentsInChildren<UIText>();
		UIBaseItem left = UI.Item("MessageBox/button left"), right = UI.Item("MessageBox/button right"), center = UI.Item("MessageBox/button center");
		UIText leftText = UI.SubItem<UIText>(left, "button text"), rightText = UI.SubItem<UIText>(right, "button text");

		UIDialog.RetButton? pressed = null;
		UIDialog.Instance.ShowMessage("quit?", "Yes", "No", b => pressed = b);
		Scene.Frames(2);
		// The area holds three UIText lines for two parts, so the unused third line is expected to
		// be empty.
		Assert.Equal(new[] { "Leave the ride?", "Coins are kept", "" }, System.Array.ConvertAll(lines, l => l.m_text));
		Assert.Equal("YES", leftText.m_text);
		Assert.Equal("NO", rightText.m_text);
		// Two labels were given, so the left and right buttons are on and the center one stays
		// off.
		Assert.True(left.enabled && right.enabled);
		Assert.False(center.enabled);
		Assert.True(box.HasFocus);

		Scene.Click(right);
		Scene.Frames(1);
		Assert.Equal(UIDialog.RetButton.Right, pressed);
		Assert.False(box.enabled);
		Assert.True(page.HasFocus);

		UIDialog.Instance.ShowMessage("long", "Yes", "No", b => pressed = b);	// more lines than the area holds
		Scene.Frames(2);
		Assert.Equal(new[] { "1", "2", "3" }, System.Array.ConvertAll(lines, l => l.m_text));
		Assert.True(box.HasFocus);
	}
}
