/*
 * Loads the splash level and steps up to 200 frames while its loading text still exists,
 * collecting each new non-empty text. The percentages must then rise strictly from 0 to 100 in
 * more than five steps, and level 1 must have replaced the splash with the home page in focus.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SplashTests
{
	// On the player's own level 0: SplashLoader shows the load growing, then level 1 replaces the splash.
	[Fact]
	public void SplashShowsTheLoadGrowingThenLoadsTheMainLevel()
	{
		Scene.New();
		Levels.Register();
		Levels.SplashLevel();
		var loading = UI.Item<UIText>("loading text");
		var shown = new List<string>();
		// Once the splash is unloaded the text object is destroyed and tests false, which ends the
		// loop.
		for (int i = 0; i < 200 && loading; ++i) {
			Scene.Frames(1);
			if (!string.IsNullOrEmpty(loading.m_text) && (shown.Count == 0 || shown.Last() != loading.m_text))
				shown.Add(loading.m_text);
		}

		// Strips the prefix and the percent sign, so "Loading 42%" gives 42.
		var percents = shown.Select(s => int.Parse(s.Substring("Loading ".Length).TrimEnd('%'))).ToList();
		Assert.Equal(0, percents.First());
		Assert.Equal(100, percents.Last());
		// The list equals its own distinct sorted copy only if every value is larger than the one
		// before.
		Assert.Equal(percents.Distinct().OrderBy(p => p), percents);
		Assert.True(percents.Count > 5);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Null(UI.Page("Splash"));
		Assert.True(UI.Page("HOME").HasFocus);
		Assert.True(Game.Instance);
		Assert.True(UI.Item<Translate>("Translate"));
	}
}
