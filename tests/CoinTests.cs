/*
 * Drives a built Ride in game mode, advancing it with Until until the bike's body passes a given
 * x. Checks that the gameplay blocks move ahead with the bike and gain difficulty, that caught
 * coins are hidden and counted, and the counts the booster and magnet markers give.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CoinTests
{
	static GameplayBlock[] Shown(Ride r)
	{
		return r.patterns.GetComponentsInChildren<GameplayBlock>().OrderBy(b => b.transform.position.x).ToArray();
	}

	[Fact]
	public void BlocksFollowTheBikeByDifficultyAndCoinsAreCaughtOnceAndCounted()
	{
		var r = Ride.Build();
		r.Start(EGameMode.game);
		var blocks = Shown(r);
		Assert.Equal(new[] { -24f, -12f, 0f, 12f, 24f }, blocks.Select(b => b.transform.position.x));
		Assert.All(blocks, b => Assert.Equal(0, b.m_Difficulty));
		Assert.All(blocks, b => Assert.False(b.m_coins[0].Visible));		// no coin due at the start

		r.Until(() => r.body.position.x > 30);
		var coin = Shown(r).Last().m_coins[0];
		Assert.True(coin.Visible);
		Assert.Equal(new Vector3(54, 0.9f, 0), coin.transform.position);
		r.Until(() => r.body.position.x > 54.5f);
		Assert.False(coin.Visible);
		Assert.False(coin.renderer.enabled);
		Assert.Equal(2u, r.bike.grabbed_coins);
		Assert.Equal("2", r.Item<UIText>("score_value").m_text);

		r.Until(() => r.body.position.x > 80);
		blocks = Shown(r);
		// The blocks went from -24..24 at the start to 48..96 here, so the five blocks, 12 apart,
		// have moved 72 units (six block widths), and the two farthest now have difficulty 1.
		Assert.Equal(new[] { 48f, 60f, 72f, 84f, 96f }, blocks.Select(b => b.transform.position.x));
		Assert.Equal(new[] { 0, 0, 0, 1, 1 }, blocks.Select(b => b.m_Difficulty));
		Assert.Equal(4u, r.bike.grabbed_coins);
		Assert.Equal("", r.Errors);
	}

	/// <summary>
	/// Lifting every coin spot to height 3 puts the coins out of reach: with no power 0 are caught
	/// and with the magnet 5, while at height 0.9 the booster gives 10.
	/// </summary>
	[Theory]
	[InlineData(0.9f, "coins booster", 10u)]
	[InlineData(3f, null, 0u)]
	[InlineData(3f, "coins magnet", 5u)]
	public void CoinsCountTwiceWithTheBoosterAndTheMagnetPullsThoseOutOfReach(float height, string owned, uint expected)
	{
		var r = Ride.Build();
		foreach (var spot in r.patterns.GetComponentsInChildren<Transform>(true).Where(t => t.name == "coin spot"))
			spot.localPosition = new Vector3(6, height, 0);
		r.Start(EGameMode.game);
		r.bike.endgame(false);		// a first ride quit from the pause menu, then the power bought
		r.game.GameMode = EGameMode.menu;
		if (owned != null) r.game.m_account.set_marker(owned);
		r.Start(EGameMode.game);
		r.Until(() => r.body.position.x > 100);
		Assert.Equal(expected, r.bike.grabbed_coins);
		Assert.Equal("", r.Errors);
	}
}
