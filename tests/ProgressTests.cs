using System;
using Stockage;
using UnityEngine;
using Xunit;

// Missions (beyond MissionTests) and achievements on the shipped data: three mission sets, six achievements.
public class ProgressTests
{
	/// <summary>
	/// data runs while the game object is still inactive, so the game's start-up sees the changed
	/// definitions.
	/// </summary>
	static Game Start(Action<Game> data = null)
	{
		Scene.New();
		var game = Scene.Game();
		if (data != null) data(game);
		game.gameObject.SetActive(true);
		Scene.Frames(1);
		return game;
	}

	static int[] Measures(Game game)
	{
		var ms = game.m_account.m_missionstate;
		return new[] { ms.missionMeasure1, ms.missionMeasure2, ms.missionMeasure3 };
	}

	/// <summary>
	/// Events count only in game mode. mission_evolve closes the ride the way the end of a ride
	/// does.
	/// </summary>
	static void Ride(Game game, Action events)
	{
		game.GameMode = EGameMode.game;
		events();
		game.mission_evolve();
		game.GameMode = EGameMode.menu;
	}

	[Fact]
	public void FinishedSetGivesWayToTheNextOne()
	{
		var game = Start();
		Ride(game, () => {
			game.cb_mission_move(500);
			game.cb_mission_collect(200);
			for (int i = 0; i < 9; ++i) game.cb_mission_stunt("barspin");
		});
		// Nine stunts leave set 0's stunt mission one short, so the set stays current. One more
		// stunt of any name finishes it.
		Assert.Equal(0, game.m_account.m_missionstate.currentSet);
		Assert.Equal(new[] { 500, 200, 9 }, Measures(game));
		Ride(game, () => game.cb_mission_stunt("360"));
		Assert.Equal(1, game.m_account.m_missionstate.currentSet);
		// The next set starts from zero on all three measures.
		Assert.Equal(new[] { 0, 0, 0 }, Measures(game));
		Assert.Equal("Ride 5,000 m%in all", game.mission_text(0));
		Assert.False(game.mission_finished(0));
		Assert.Equal(3, game.m_account.m_achievements[3].accumulator);
	}

	// set by set, each kind counts its own event only; a runner starts again each ride, a total runner does not;
	// the tutorial counts nothing
	[Fact]
	public void EachKindCountsItsOwnEventOnly()
	{
		var game = Start();
		Action all = () => {
			game.cb_mission_move(100); game.cb_mission_collect(50); game.cb_mission_spend(30);
			game.cb_mission_use(); game.cb_mission_stunt("FrontFlip"); game.cb_mission_stunt("barspin"); game.cb_mission_endgame();
		};
		// The same events in the tutorial leave every measure at zero.
		game.GameMode = EGameMode.tutorial;
		all();
		game.GameMode = EGameMode.menu;
		Assert.Equal(new[] { 0, 0, 0 }, Measures(game));

		int[][] expected = { new[] { 100, 50, 2 }, new[] { 100, 30, 1 }, new[] { 1, 0, 1 } };	// set 3: FrontFlip only, the Wipe 5, wipe3's bit
		// Set 0's runner starts again each ride (10). Set 1's counts the total (100 + 10 = 110).
		// Set 2's first mission counts no distance, so it stays at 1.
		int[] next = { 10, 110, 1 };	// the next ride moves 10 m
		for (int set = 0; set < 3; ++set) {
			// A fresh state for each set, so one set's measures never leak into the next.
			game.m_account.m_missionstate = new MissionState { currentSet = set };
			Ride(game, all);
			Assert.Equal(expected[set], Measures(game));
			Ride(game, () => game.cb_mission_move(10));
			Assert.Equal(next[set], Measures(game)[0]);
		}
		game.BikeEquipment = "wipe5";
		Ride(game, () => { });
		Assert.True(game.mission_finished(1));
		// One bit per bike ridden: wipe3's (1) plus wipe5's (2) gives 3. Two bikes of six gives a
		// ratio of 33.
		Assert.Equal(3, Measures(game)[2]);	// wipe3's and wipe5's bits: 2 bikes of 6
		Assert.Equal(33, game.mission_ratio(2));
		Menus.NoErrors();
	}

	// what a ride leaves and what the shop unlocks is kept in the account: after a save and a load, and through the next ride
	[Fact]
	public void MeasuresSurviveASaveALoadAndTheNextRide()
	{
		var game = Start();
		game.m_account.m_missionstate.currentSet = 1;
		game.mission_load();
		Ride(game, () => game.cb_mission_move(1234));
		game.m_account.m_missionstate.currentSet = 2;
		game.mission_load();
		for (int i = 0; i < 3; ++i) game.mission_unlock(i);
		Scene.Frames(1);
		// The account was written within the frame, so nothing is left unsaved before the game is
		// destroyed.
		Assert.False(game.m_account.m_dirty);

		// A new Game reads the account back from storage.
		UnityEngine.Object.Destroy(game.gameObject);
		Scene.Frames(1);
		game = Scene.Game();
		game.gameObject.SetActive(true);
		Assert.Equal(2, game.m_account.m_missionstate.currentSet);
		for (int i = 0; i < 3; ++i) Assert.True(game.mission_finished(i), "mission " + i + " after the load");
		Ride(game, () => { });
		for (int i = 0; i < 3; ++i) Assert.True(game.mission_finished(i), "mission " + i + " after the ride");
		game.m_account.m_missionstate = new MissionState { currentSet = 1, missionMeasure1 = 1234 };
		game.mission_load();
		// 1234 m of set 1's 5,000 m is 24.68 %, shown as 24.
		Assert.Equal(24, game.mission_ratio(0));
		Menus.NoErrors();
	}

	// the last set's "every bike" mission: one bit per bike ridden, done once all six are
	[Fact]
	public void RidingEveryBikeFinishesTheLastMission()
	{
		var game = Start();
		game.m_account.m_missionstate.currentSet = 2;
		foreach (var bike in new[] { "wipe3", "wipe5", "wipe7", "subsin tasty", "subsin nukets", "subsin klassik" }) {
			// Not finished before the sixth bike has been ridden.
			Assert.False(game.mission_finished(2));
			game.BikeEquipment = bike;
			Ride(game, () => { });
		}
		Assert.True(game.mission_finished(2));
		Assert.Equal(100, game.mission_ratio(2));
	}

	[Fact]
	public void AchievementsReachPlayGamesOnceSignedInAndOnlyOnce()
	{
		var game = Start();
		// 2500 m counts as 2 whole km.
		game.cb_achievement_advance_some_meters(2500);	// 2 of the 10 km
		game.cb_achievement_on_enter_shop();
		game.cb_achievement_buy_product(game.find_good("subsin klassik"));
		game.sync_achievements();
		// Before sign-in nothing reaches Play Games. Progress waits in the account.
		Assert.Empty(PlayGameServices.achievementSteps);

		PlayGameServices.authenticate();
		// At sign-in, kilometres go as steps (2) and finished achievements as unlocks, in the
		// order they were earned.
		Assert.Equal(2, PlayGameServices.achievementSteps["achievement_ride_10_km"]);
		Assert.Single(PlayGameServices.achievementSteps);
		Assert.Equal(new[] { "achievement_visit_the_shop", "achievement_buy_the_subsin_klassik" }, PlayGameServices.unlockedAchievements);
		game.cb_achievement_advance_some_meters(400);
		game.sync_achievements();
		// 2900 m is still 2 whole km, so nothing changes. At 3000 m the step count becomes 3.
		Assert.Equal(2, PlayGameServices.achievementSteps["achievement_ride_10_km"]);
		game.cb_achievement_advance_some_meters(100);
		game.sync_achievements();
		Assert.Equal(3, PlayGameServices.achievementSteps["achievement_ride_10_km"]);
		// A second sync never unlocks the same achievement again.
		Assert.Equal(2, PlayGameServices.unlockedAchievements.Count);
	}

	// each event feeds its own definitions (a product's only for that product); a per-ride one counts one ride at a time
	[Fact]
	public void EventsFeedTheirOwnDefinitionsPerRideWhereSoDefined()
	{
		// Per ride: 300 coins must be caught in one ride. 200 + 200 over two rides does not unlock
		// it.
		var perRide = new GameAchievement { trigger = EAchievementEvent.coins, perRide = true, neededUnits = 1, unitValue = 300, code = "achievement_300_coins_in_a_ride" };
		var game = Start(g => g.m_achievements = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(g.m_achievements, perRide)));
		PlayGameServices.authenticate();
		Ride(game, () => {
			game.cb_achievement_touch_coin(200);
			game.cb_achievement_on_use_power();
			game.cb_achievement_on_use_power();
			game.cb_achievement_buy_product(game.find_good("wipe5"));
		});
		Ride(game, () => game.cb_achievement_touch_coin(200));
		game.sync_achievements();
		// Coins add up to 400 and powers to 2. The other product's achievement stays at 0. The
		// per-ride one holds only the last ride's 200.
		Assert.Equal(new[] { 0, 400, 2, 0, 0, 0, 200 }, Array.ConvertAll(game.m_account.m_achievements[..7], a => a.accumulator));
		// 400 coins give 4 steps.
		Assert.Equal(4, PlayGameServices.achievementSteps["achievement_catch_1000_coins"]);
		Assert.Equal(2, PlayGameServices.achievementSteps["achievement_use_10_powers"]);
		Assert.Empty(PlayGameServices.unlockedAchievements);
		Ride(game, () => game.cb_achievement_touch_coin(300));
		game.sync_achievements();
		Assert.Equal(new[] { "achievement_300_coins_in_a_ride" }, PlayGameServices.unlockedAchievements);
	}
}
