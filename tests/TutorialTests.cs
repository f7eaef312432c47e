/*
 * Runs the tutorial on a test ride rig, checking it frame by frame. A hint pauses the ride at half
 * speed until its move is made; a missed hint counts a failure and opens a retry-or-quit dialog.
 * Reaching the end opens a success dialog. Leaving by success or skip marks the tutorial as
 * skipped in the account and restarts a normal game from the origin. A fall in the tutorial
 * revives the rider without a dialog.
 */
using UnityEngine;
using Xunit;

public class TutorialTests
{
	[Fact]
	public void HintSlowsTheGameTheMoveClearsItAndSuccessStartsTheRide()
	{
		var r = Ride.Build();
		r.game.GameMode = EGameMode.tutorial;		// as MenuHome does while the tutorial is not skipped
		Scene.Frames(2);
		Assert.False(r.Item<UIBaseItem>("CadrePause").enabled);
		Assert.True(r.Item<UIBaseItem>("tutorial skip").enabled);
		Assert.Equal(1f, Time.timeScale);
		var hint = r.Item<UIBaseItem>("tutorial jump");
		Assert.False(hint.enabled);

		// Until runs frames until the condition holds or the frame limit is reached, and returns
		// whether it held.
		Assert.True(r.Until(() => hint.enabled, 400));
		Assert.InRange(r.body.position.x, 20, 21);
		Assert.Equal(0.5f, Time.timeScale);
		r.Click("click_jump");
		Assert.Equal("bunny hop", r.State);
		Assert.False(hint.enabled);
		Assert.Equal(1f, Time.timeScale);

		Assert.True(r.Until(() => r.bike.target_speed == 35, 400));		// the "faster" trigger at 50 m
		// A time scale of 0 means the success dialog has paused the ride at the end of the
		// tutorial.
		Assert.True(r.Until(() => Time.timeScale == 0, 400));
		Assert.InRange(r.body.position.x, 80, 81);
		Assert.Equal(new[] { "", "You succeeded!", "" }, r.Message);
		r.Click("button center");
		Assert.Equal("skip", r.game.m_account.get_key("tutorial"));
		Assert.Equal(EGameMode.game, r.game.GameMode);
		Assert.True(r.Item<UIBaseItem>("CadrePause").enabled);
		// The game restarts from the origin with no coins credited.
		Assert.Equal(Vector3.zero, r.body.position);
		Assert.Equal(0u, r.game.m_account.Coins);
		Assert.Equal("", r.Errors);
	}

	[Theory]
	[InlineData("button left", EGameMode.tutorial)]
	[InlineData("button right", EGameMode.menu)]
	public void MissedHintFailsAndTheDialogOffersPlayOrQuit(string button, EGameMode then)
	{
		var r = Ride.Build();
		r.Start(EGameMode.tutorial);
		// Without a jump click, the hint runs out at 40 m and the ride pauses on the failure
		// dialog.
		Assert.True(r.Until(() => Time.timeScale == 0, 900));
		Assert.InRange(r.body.position.x, 40, 41);		// the jump hint's end
		Assert.Equal(1, r.tutorial.m_num_failures);
		Assert.False(r.Item<UIBaseItem>("tutorial jump").enabled);
		Assert.Equal(new[] { "Try again", "to succeed!", "" }, r.Message);
		r.Click(button);
		Assert.Equal(then, r.game.GameMode);
		// Neither button marks the tutorial as skipped, and both put the rider back at the start.
		Assert.Null(r.game.m_account.get_key("tutorial"));
		Assert.InRange(r.body.position.x, 0, 0.5f);
		if (then == EGameMode.tutorial) {
			// Retrying resets the failure count, and the jump hint comes back.
			Assert.Equal(0, r.tutorial.m_num_failures);
			Assert.True(r.Until(() => r.Item<UIBaseItem>("tutorial jump").enabled, 400));
		}
		else
			Assert.True(r.home.HasFocus);
		Assert.Equal("", r.Errors);
	}

	[Fact]
	public void FallRevivesWithoutAskingAndSkipLeavesForTheRide()
	{
		var r = Ride.Build();
		r.Start(EGameMode.tutorial);
		r.Until(() => r.body.position.x > 10);
		r.Hit();
		Assert.Equal("falling", r.State);
		// The rider gets back to running with no revive dialog shown, and ends further on than
		// where they fell.
		Assert.True(r.Until(() => r.State == "run", 400));
		Assert.False(UIDialog.Instance.enabled);
		Assert.Equal(3, r.game.m_account.get_counter("revival"));
		Assert.True(r.body.position.x > 15);

		// Skip leaves the tutorial the same way success does.
		r.Click("tutorial skip");
		Assert.Equal("skip", r.game.m_account.get_key("tutorial"));
		Assert.Equal(EGameMode.game, r.game.GameMode);
		Assert.True(r.Item<UIBaseItem>("CadrePause").enabled);
		Assert.Equal(Vector3.zero, r.body.position);
		Assert.Equal("", r.Errors);
	}
}
