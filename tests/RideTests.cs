/*
 * Drives whole rides on the scene that Ride.Build makes: the start panel, running up to the target
 * speed, jumps, rail changes, tilt flips, shake stunts, falls with the revival dialog, and the
 * four power-ups. Each test builds a fresh scene and starts play through the game mode and HUD
 * clicks. It then runs frames with Until or Frames until the bike's state machine reaches the
 * state it checks, and it ends by requiring that nothing was logged as an error or exception.
 */
using UnityEngine;
using Xunit;

public class RideTests
{
	[Fact]
	public void RideWaitsOnTheStartPanelThenRunsJumpsAndChangesRail()
	{
		var r = Ride.Build();
		// Setting the game mode alone opens the start panel, and the bike waits at x 0 until
		// "pause close" is clicked, which Ride.Start does for the game mode.
		r.game.GameMode = EGameMode.game;
		Scene.Frames(2);
		Assert.True(r.Item<UIBaseItem>("CadrePause").enabled);
		Assert.Equal(0f, r.body.position.x);

		r.Click("pause close");
		Assert.False(r.Item<UIBaseItem>("CadrePause").enabled);
		Assert.Equal("run", r.State);
		// Speed is velocity.x times 3.6, so 25 means about 6.9 m/s; the bike gets 120 frames to
		// reach it.
		Assert.True(r.Until(() => r.Speed > 25, 120));
		Scene.Frames(60);
		// After 60 more frames the speed must settle in a narrow band around target_speed: 1 below
		// to 0.5 above.
		Assert.InRange(r.Speed, r.bike.target_speed - 1, r.bike.target_speed + 0.5f);

		r.Click("click_jump");
		Assert.Equal("bunny hop", r.State);
		Assert.True(r.body.position.y > 0);
		Assert.True(r.Until(() => r.State == "run", 120));
		Assert.False(r.bike.animation["BunnyUp"].enabled);

		r.Click("click_left");
		// Ride.Build gives track_depths -2, 0, 2, so index 2 is z 2 and the bike is waited on
		// until it passes 1.9; two right clicks then bring it to index 0, z -2.
		Assert.Equal(2, r.bike.idtrack);
		Assert.True(r.Until(() => r.body.position.z > 1.9f, 200));
		r.Click("click_right");
		r.Click("click_right");
		Assert.Equal(0, r.bike.idtrack);
		Assert.True(r.Until(() => r.body.position.z < -1.9f, 300));
		Assert.Equal("run", r.State);
		// The distance shown is the truncated x with group separators, so x 1234.7 reads "1,234".
		Assert.Equal(string.Format("{0:#,0}", (int)r.body.position.x), r.Item<UIText>("distance_value").m_text);
		Assert.Equal("", r.Errors);
	}

	/// <summary>
	/// The tilt's sign picks the flip. The HUD's StuntDisplay only maps FrontFlip to "FRONT FLIP",
	/// so the back flip shows its key name as it is.
	/// </summary>
	[Theory]
	[InlineData(30, "front flip", "FRONT FLIP", "FrontFlip")]
	[InlineData(-30, "back flip", "BackFlip", "BackFlip")]
	public void TiltInTheAirFlipsAndLandingCreditsTheFlip(float tilt, string flip, string shown, string figure)
	{
		var r = Ride.Build();
		r.Start(EGameMode.game);
		r.Until(() => r.Speed > 25);
		r.Ramp(6);
		Scene.Frames(3);
		Assert.Equal("fly", r.State);
		// A third of the tilt (10 degrees) must not start a flip, while the full tilt must.
		r.Tilt(tilt / 3);
		Assert.Equal("fly", r.State);
		r.Tilt(tilt);
		Assert.Equal(flip, r.State);

		Assert.True(r.Until(() => r.State == "run", 200));
		// Landing credits the figure's coins to grabbed_coins; the score text only catches up a
		// frame later.
		Assert.Equal(r.game.CoinsForFigure(figure), r.bike.grabbed_coins);
		Assert.Equal(shown, r.Item<UIText>("good stunt").m_text);
		Assert.True(r.Item<UIText>("good stunt").enabled);
		Scene.Frames(1);
		Assert.Equal(r.bike.grabbed_coins.ToString(), r.Item<UIText>("score_value").m_text);
		Scene.Frames(60);
		Assert.False(r.Item<UIText>("good stunt").enabled);
		Assert.Equal("", r.Errors);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ShakeDoesABarSpinOnTheGroundAndAStuntInTheAirOnlyIfOwned(bool owned)
	{
		// "barspin" and "360" are shop markers owned before the level loads; without them a shake
		// does nothing.
		var r = owned ? Ride.Build("barspin", "360") : Ride.Build();
		r.Start(EGameMode.game);
		// Each frame feeds an acceleration of 0.97 g, close to rest, so the shake detection sees a
		// phone held still; the loop also stops if the state leaves "run".
		r.Until(() => { Input.AddAccelerationEvent(new Vector3(0, 0, -0.97f), 0.02f); return r.State != "run" || r.Speed > 25; });	// a phone held still
		Assert.Equal("run", r.State);
		r.Shake();
		Assert.Equal(owned ? "bar spin" : "run", r.State);
		Assert.True(r.Until(() => r.State == "run", 200));
		Assert.Equal(owned ? r.game.CoinsForFigure("BarSpin") : 0, r.bike.grabbed_coins);
		// The ramp waits for ground contact so that the second shake happens in the air.
		r.Until(() => r.body.position.y < 0.01f);
		r.Ramp(6);
		Scene.Frames(3);
		r.Shake();
		Assert.Equal(owned ? "stunt" : "fly", r.State);
		Assert.True(r.Until(() => r.State == "run", 200));
		Assert.Equal(owned ? r.game.CoinsForFigure("BarSpin") + r.game.CoinsForFigure("360") : 0, r.bike.grabbed_coins);
		// An unowned stunt never shows, so the "good stunt" text stays null.
		Assert.Equal(owned ? "360" : null, r.Item<UIText>("good stunt").m_text);
		Assert.Equal("", r.Errors);
	}

	// the heading correction tells whether the bike is still far from the heading asked
	[Fact]
	public void HeadingCorrectionReportsAHeadingFarFromTheOneAsked()
	{
		var r = Ride.Build();
		var heading = new BikeMove.ConfigCorrection(false, false, true, 0f);
		r.body.rotation = Quaternion.Euler(0, 150, 0);
		Assert.True(r.bike.correction_new(heading));
		r.body.rotation = Quaternion.Euler(0, 92, 0);
		Assert.False(r.bike.correction_new(heading));
	}

	[Fact]
	public void FallThenYesUsesARevivalAndRidesOn()
	{
		var r = Ride.Build();
		r.Start(EGameMode.game);
		r.Until(() => r.body.position.x > 30);
		// Counts the frames from leaving the ground to landing after a 6 m/s throw. The count
		// taken before the fall is the reference that later shows gravity works again after the
		// revival dialog's time scale of 0.
		System.Func<int> jump = () => { int n = 0; r.Ramp(6); r.Until(() => r.body.position.y > 0.01f); r.Until(() => { ++n; return r.body.position.y <= 0.001f; }); return n; };
		int air = jump();
		r.Hit();
		Assert.Equal("falling", r.State);
		Assert.False(r.bike.gameObject.activeSelf);
		Assert.True(r.bike.m_FallingBike.gameObject.activeSelf && r.bike.m_FallingGuy.gameObject.activeSelf);

		Assert.True(r.Until(() => r.State == "revival", 400));
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(new[] { "Do you want", "to use a revival?", "" }, r.Message);
		// "button left" accepts the revival, which spends one revival and brings the bike back in
		// revival mode.
		r.Click("button left");
		Assert.Equal(2, r.game.m_account.get_counter("revival"));
		Assert.True(r.bike.gameObject.activeSelf);
		Assert.False(r.bike.m_FallingBike.gameObject.activeSelf);
		Assert.Equal(BikeMove.RunningMode.revival, r.bike.RunMode);
		Assert.True(r.Until(() => r.State == "run", 120));
		r.Hit();
		Assert.Equal("run", r.State);		// the revival rides through obstacles for its distance
		Assert.True(r.Until(() => r.bike.RunMode == BikeMove.RunningMode.normal, 200));
		Assert.Equal(EGameMode.game, r.game.GameMode);
		Assert.InRange(jump(), air - 1, air + 1);		// the world's gravity is back
		Assert.Equal("", r.Errors);
	}

	[Theory]
	[InlineData(3)]
	[InlineData(0)]
	public void FallThenNoOrNoRevivalLeftEndsTheRideScoredAndTheNextRideCatchesTheCoinsAsTheFirst(int revivals)
	{
		var r = Ride.Build();
		r.game.m_account.set_counter("revival", revivals);
		r.Start(EGameMode.game);
		r.Until(() => r.body.position.x > 60);		// coins ahead shown, not caught
		uint coins = r.bike.grabbed_coins;
		int distance = r.bike.distance_atteinte;
		r.Hit();
		r.Until(() => r.State != "falling", 400);
		if (revivals > 0) {
			Assert.Equal(EGameMode.game, r.game.GameMode);
			r.Click("button right");
		}
		Assert.Equal(EGameMode.menu, r.game.GameMode);
		Assert.True(r.home.HasFocus);
		Assert.Equal(coins, r.game.m_account.Coins);
		Assert.Equal(distance, r.game.m_account.m_best_score.distance);
		Assert.Equal(revivals, r.game.m_account.get_counter("revival"));
		Assert.Equal(Vector3.zero, r.body.position);
		r.Start(EGameMode.game);
		r.Until(() => r.body.position.x > 80);
		// The next ride catches the same 4 coins, so coins caught in the first ride are back in
		// place.
		Assert.Equal(4u, r.bike.grabbed_coins);
		Assert.Equal("", r.Errors);
	}

	[Fact]
	public void PowerUpsSpendTheirCounterEnterTheirModeAndLeaveAfterTheirDistance()
	{
		var r = Ride.Build();
		var bubble = GameObject.Find("FX invincible").GetComponentInChildren<MeshRenderer>();
		// With all four distances at 100, each power mode must end between 100 and 102 m after its
		// click.
		r.bike.m_TeleportDistance = r.bike.m_BigTeleportDistance = r.bike.m_BoostDistance = r.bike.m_InvincibleDistance = 100;	// the level's settings
		r.Start(EGameMode.game);
		var powers = new[] { "teleport", "big teleport", "boost", "invincible" };
		var counters = new[] { "teleport", "superteleport", "booster", "invincible" };
		var modes = new[] { BikeMove.RunningMode.teleport, BikeMove.RunningMode.bigteleport, BikeMove.RunningMode.boost, BikeMove.RunningMode.invincible };
		for (int i = 0; i < 4; ++i) {
			Assert.True(r.Until(() => r.Item<UIBaseItem>(powers[i]).Visible, 900), powers[i]);
			float start = r.body.position.x;
			r.Click(powers[i]);
			Assert.Equal(2, r.game.m_account.get_counter(counters[i]));
			Assert.Equal(modes[i] == BikeMove.RunningMode.invincible ? "0" : "2", r.Item<UIText>(powers[i] + " count").m_text);
			Assert.Equal(modes[i], r.bike.RunMode);
			Assert.True(r.bike.ThroughCollisions);
			// The bubble shows only for boost and invincible, and the flames for every power but
			// invincible.
			Assert.Equal(i >= 2, bubble.enabled);
			Assert.Equal(i < 3, r.bike.Flammes);
			r.Hit();
			Assert.Equal("run", r.State);
			// The first three powers push the speed past 50 km/h, while invincible keeps a normal
			// speed.
			if (i < 3) Assert.True(r.Until(() => r.Speed > 50, 150));
			else Assert.InRange(r.Speed, 20, r.bike.target_speed + 1);
			Assert.True(r.Until(() => r.bike.RunMode == BikeMove.RunningMode.normal, 900));
			Assert.InRange(r.body.position.x, start + 100, start + 102);
			Assert.False(r.bike.ThroughCollisions || bubble.enabled || r.bike.Flammes);
		}
		Assert.Equal("", r.Errors);
	}
}
