// Stand-in for the prime31 Google Play Game Services plugin (PlayGameServices, GPGManager): the local player signs in
// at once, nothing reaches Google, the licence check always refuses; what the game reports is kept for the tests to read.
using System;
using System.Collections.Generic;

public static class PlayGameServices
{
	static bool s_signed_in;

	// stand-in only: what was reported while signed in, and the last native view asked for
	public static readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();
	public static readonly List<string> unlockedAchievements = new List<string>();
	public static string shownView;

	public static bool isSignedIn() { return s_signed_in; }

	public static void authenticate()
	{
		s_signed_in = true;
		GPGManager.raise_authentication_succeeded("local player");
		GPGManager.raise_license_check_failed();		// a licence server stand-in always refuses
	}

	public static void showLeaderboards() { shownView = "leaderboards"; }

	public static void showAchievements() { shownView = "achievements"; }

	public static void incrementAchievement(string achievementId, int numSteps)
	{
		if (!s_signed_in) return;
		int steps;
		achievementSteps.TryGetValue(achievementId, out steps);
		achievementSteps[achievementId] = steps + numSteps;
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification = true)
	{
		if (s_signed_in && !unlockedAchievements.Contains(achievementId))
			unlockedAchievements.Add(achievementId);
	}

	// stand-in only: signed out, nothing reported
	public static void reset()
	{
		s_signed_in = false;
		achievementSteps.Clear();
		unlockedAchievements.Clear();
		shownView = null;
	}
}

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action licenseCheckFailedEvent;
#pragma warning disable 67	// never raised: sign-in does not fail, nobody signs out
	public static event Action<string> authenticationFailedEvent;
	public static event Action userSignedOutEvent;
#pragma warning restore 67

	internal static void raise_authentication_succeeded(string param)
	{
		if (authenticationSucceededEvent != null) authenticationSucceededEvent(param);
	}

	internal static void raise_license_check_failed()
	{
		if (licenseCheckFailedEvent != null) licenseCheckFailedEvent();
	}
}
