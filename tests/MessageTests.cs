/*
 * Tests two overlays. The waiting dialog opens as a child of the page in focus and takes focus,
 * swallowing clicks while that page stays enabled. Hiding it detaches it and hands focus and
 * clicks back to the page. The info panel takes posted messages in turn, splitting each at '%'
 * onto its two lines. Each message slides down over m_Duration, holds for m_TempsAffichage and
 * slides up before the next one starts.
 */
using UnityEngine;
using Xunit;

public class MessageTests
{
	[Fact]
	public void WaitingDialogOpensOverThePageInFocusAndCloses()
	{
		Scene.New();
		var home = Scene.Page("HOME");
		var play = Scene.Item<UIArea>("bouton play", home, 100, 100);
		var waiting = Scene.Page<UIDialogInfo>("Waiting");
		Scene.Item<UIText>("wait text", waiting, 400, 300, clickable: false).m_text = "Please wait";
		Scene.Activate(home, waiting);
		UI.GoPage("HOME");
		Scene.Frames(2);

		UIDialogInfo.Instance.Show(true);
		Scene.Frames(1);
		Assert.Same(waiting, UIDialogInfo.Instance);
		Assert.True(waiting.HasFocus && waiting.enabled);
		Assert.Same(home, waiting.Parent);
		Assert.True(home.enabled);
		Scene.Click(play);
		// While the dialog has focus, the click releases no item on HOME.
		Assert.Empty(home.m_released);

		UIDialogInfo.Instance.Show(false);
		Scene.Frames(1);
		Assert.False(waiting.enabled);
		Assert.Null(waiting.Parent);
		Assert.Empty(home.m_pages);
		Assert.True(home.HasFocus);
		Scene.Click(play);
		Assert.Contains(play, home.m_released);
	}

	[Fact]
	public void InfoPanelRollsEachMessageDownHoldsItAndRollsItUpInTurn()
	{
		Scene.New();
		var page = Scene.Page("Info");
		var panel = Scene.Item<UIArea>("info panel", page, 0, -100, 400, 100, false);
		var anim = panel.gameObject.AddComponent<UIAnimation>();
		anim.m_Reduced = new Vector2(0, -100);
		anim.m_Duration = 0.5f;
		var info = panel.gameObject.AddComponent<UIinfoPanel>();
		info.m_TempsAffichage = 1f;
		var line1 = Scene.Item<UIText>("info 1", panel, 10, 10, clickable: false);
		var line2 = Scene.Item<UIText>("info 2", panel, 10, 50, clickable: false);
		Scene.Activate(page);
		Scene.SettleUI();
		Assert.Equal(new Vector2(0, -100), panel.m_localCoord);

		UIinfoPanel.post("Mission done%Ride 500 m%dropped");
		UIinfoPanel.post("Shop open");
		Scene.Frames(1);
		float start = UI.CurrentTime;
		Assert.Equal("Mission done", line1.m_text);
		Assert.Equal("Ride 500 m", line2.m_text);
		Scene.Frames(10);
		// After ten frames the panel is partway down, between its hidden -100 and its shown 0.
		Assert.InRange(panel.m_localCoord.y, -99, -10);

		Scene.Until(() => panel.m_localCoord.y == 0);		// down in m_Duration (UI time)
		// 0.5 s of sliding, allowed a frame's slack on either side.
		Assert.InRange(UI.CurrentTime - start, 0.45f, 0.56f);
		Assert.Equal(0, panel.ComputedRect.y);
		start = UI.CurrentTime;
		Scene.Until(() => panel.m_localCoord.y < 0);		// held m_TempsAffichage, then rolling up
		Assert.InRange(UI.CurrentTime - start, 0.98f, 1.1f);
		Assert.Equal("Mission done", line1.m_text);

		Scene.Until(() => line1.m_text != "Mission done");	// up, then the second message follows
		Assert.Equal("Shop open", line1.m_text);
		// A one-part message clears the second line, and the panel starts again from fully up at
		// -100.
		Assert.Equal("", line2.m_text);
		Assert.Equal(-100, panel.m_localCoord.y);
		Scene.Until(() => panel.m_localCoord.y == 0);
	}
}
