/*
 * Checks a distance mission against its threshold: 300 of 500 m gives 60% and plays no sound. 250
 * m more finishes it, plays m_SoundMission once and posts its text, split at '%', onto the info
 * panel's two lines.
 */
using Stockage;
using UnityEngine;
using Xunit;

public class MissionTests
{
	[Fact]
	public void RunnerMissionReachesItsThresholdPlaysTheSoundAndPostsItsText()
	{
		Scene.New();
		var clip = new AudioClip();
		var game = Scene.Add<Game>("Game", null, g => {
			g.m_missions = new[] {
				new MissionDef { KindOfTrigger = Stockage.MissionTrigger.runner, Threshold = 500 },
				new MissionDef { KindOfTrigger = Stockage.MissionTrigger.collector, Threshold = 100 },
				new MissionDef { KindOfTrigger = Stockage.MissionTrigger.stunt, Threshold = 3, NameOfItemToCount = "barspin" } };
			g.m_missionTexts = new[] { new MissionTranslation { language = SystemLanguage.English,
				info = new[] { "Ride 500 m%in one ride", "Collect 100 coins", "Do 3 bar spins" } } };
			g.m_SoundMission.clip = clip;
			g.m_SoundMission.volume = 1;
		});
		var page = Scene.Page("Info");
		var panel = Scene.Item<UIArea>("info panel", page, 0, -100, 400, 100, false);
		panel.gameObject.AddComponent<UIAnimation>();
		panel.gameObject.AddComponent<UIinfoPanel>();
		var line1 = Scene.Item<UIText>("info 1", panel, 10, 10, clickable: false);
		var line2 = Scene.Item<UIText>("info 2", panel, 10, 50, clickable: false);
		Scene.Activate(game, page);
		Scene.Frames(2);

		game.cb_mission_move(300);
		Assert.False(game.mission_finished(0));
		Assert.Equal(60, game.mission_ratio(0));
		Assert.Empty(AudioSource.s_played);

		// 300 + 250 = 550 passes 500; the collector mission, which counts coins, is still
		// unfinished.
		game.cb_mission_move(250);
		Assert.True(game.mission_finished(0));
		Assert.False(game.mission_finished(1));
		Assert.Equal(new[] { clip }, AudioSource.s_played);
		Scene.Frames(1);
		Assert.Equal("Ride 500 m", line1.m_text);
		Assert.Equal("in one ride", line2.m_text);
	}
}
