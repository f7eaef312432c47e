/*
 * Runs one online session against a local game server shared by every test in the collection. It
 * covers registration, score upload, the version query, picture downloads, linking and unlinking
 * Facebook, and the MenuFacebook friends panel. Replies arrive on the wall clock, so each step
 * waits with Until, which steps frames until its condition holds or ten seconds pass. The panel
 * follows the link state: the inactive frame and empty header show before the link, and the
 * friends list and countdown show after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Stockage;
using UnityEngine;
using Xunit;

// One game server stand-in on 127.0.0.1:80/443 (the setting Game.m_DefaultWebServiceUrl) for the tests of this collection.
public class GameServerFixture : IDisposable
{
	/// <summary>
	/// Started once for the collection and stopped in Dispose after its last test.
	/// </summary>
	public readonly GameServer.Server Server = GameServer.Server.Start();
	public void Dispose() { Server.Stop(); }
}

[CollectionDefinition("game server")]
public class GameServerCollection : ICollectionFixture<GameServerFixture> { }

[Collection("game server")]
public class OnlineTests
{
	readonly GameServer.Server m_server;
	public OnlineTests(GameServerFixture f) { m_server = f.Server; }

	// Frames run until the network answers (wall clock: the server is real).
	static void Until(Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		while (!done()) {
			// Fails the test instead of looping forever when no reply comes.
			Assert.True(clock.ElapsedMilliseconds < 10000, "no answer in 10 s");
			Scene.Frames(1);
			// The short sleep gives the server and network threads time between frames.
			Thread.Sleep(1);
		}
	}

	[Fact]
	public void PlayerRegistersScoresLinksFacebookAndSeesFriendsScoresPicturesAndCountdown()
	{
		Scene.New();
		Facebook.instance.clearFriendScores();
		Facebook.instance.setFriendScore("11", "Ana", "http://127.0.0.1/picture/ff0000.png", 300);
		Facebook.instance.setFriendScore("12", "Bob", "http://127.0.0.1/picture/0000ff.png", 900);
		Facebook.instance.setFriendScore("13", "Cid", "https://127.0.0.1/picture/00ff00.png", 500);
		var game = Scene.Game();
		var page = Scene.Page("Facebook");
		var header = Scene.Item<UIArea>("HautCadreGauche", page, 0, 0, 400, 40, false);
		var headerEmpty = Scene.Item<UIArea>("HautCadreGaucheVide", page, 0, 0, 400, 40, false);
		var countdown = Array.ConvertAll(new[] { "days", "hours", "minutes", "seconds" }, n => Scene.Item<UIText>("countdown " + n, header, 0, 0, clickable: false));
		var actif = Scene.Item<UIArea>("cadreGaucheActif", page, 0, 40, 400, 500, false);
		var inactif = Scene.Item<UIArea>("cadreGaucheInactif", page, 0, 40, 400, 500, false);
		Scene.Item<UIArea>("BoutonFacebookConnexion", inactif, 100, 100);
		var bonusLine = Scene.Item<UIText>("fb connect line 3", inactif, 0, 200, clickable: false);
		var names = new UIText[10]; var scores = new UIText[10]; var icons = new UIImageZoomed[10];
		for (int i = 0; i < 10; ++i) {
			var line = Scene.Item<UIArea>("player line " + i, actif, 0, 50 * i, 400, 50, false);
			names[i] = Scene.Item<UIText>("player name", line, 60, 0, clickable: false);
			scores[i] = Scene.Item<UIText>("player score", line, 300, 0, clickable: false);
			icons[i] = Scene.Item<UIImageZoomed>("player icon", line, 0, 0, 50, 50, false);
		}
		actif.gameObject.AddComponent<MenuFacebook>();
		Scene.Activate(game, page);
		UI.GoPage("Facebook");

		// Game.Start registers the new account
		Until(() => NetworkInterface.IsRegistered);
		Account account = game.m_account;
		// The server's record for the registered id must hold the same secret that the account
		// keeps.
		var user = m_server.Find(account.mNetworkId);
		Assert.Equal(user.Secret, account.mNetworkSecret);
		Assert.True(bonusLine.enabled && inactif.enabled && headerEmpty.enabled);
		Assert.False(actif.enabled || header.enabled);

		// the best score goes once; a wrong secret is refused
		account.m_score = new Score { distance = 1234, record_date = DateTime.UtcNow };
		// ajuste_scores makes the 1234 m score the best and sends it; sync_date catching up with
		// record_date shows that it was sent.
		game.ajuste_scores();
		Until(() => account.m_best_score.sync_date >= account.m_best_score.record_date);
		Assert.Equal(1234, user.Score);
		// With the server's score cleared, a second ajuste_scores is expected to send nothing, and
		// a SetScore with a wrong secret gets ERROR and leaves the score null.
		user.Score = null;
		game.ajuste_scores();
		string status = null;
		NetworkInterface.SetScore(account.mNetworkId, "wrong", 5, s => status = s);
		Until(() => status != null);
		Assert.Equal("ERROR", status);
		Assert.Null(user.Score);

		m_server.VersionCode = 7; m_server.VersionDisplay = "1.7";
		string version = null;
		NetworkInterface.GetAppVersion((s, code, display) => version = s + " " + code + " " + display);
		Until(() => version != null);
		Assert.Equal("OK 7 1.7", version);

		// a picture fetched alone: its texture, or an error and none
		var pictures = new List<string>();
		NetworkInterface.GetPicture("http://127.0.0.1/picture/ff0000.png", (s, t) => pictures.Add(s + " " + t?.GetPixel(0, 0)));
		NetworkInterface.GetPicture("http://127.0.0.1/picture/none", (s, t) => pictures.Add(s + " " + t));
		Until(() => pictures.Count == 2);
		// The replies may arrive in either order, so they are sorted before comparing; the missing
		// picture gives ERROR and a null texture.
		Assert.Equal(new[] { "ERROR ", "OK " + new Color(1, 0, 0, 1) }, pictures.OrderBy(p => p));
		bool initialised = false;
		NetworkInterface.Facebook.Init(() => initialised = true);
		Until(() => initialised);

		game.LinkToFacebook();
		Until(() => game.fb_connected());
		Assert.Equal(user.FbToken, account.mFacebookToken);
		Assert.True(account.test_marker("bonus facebook"));

		// the panel: friends best first, their pictures from the server, the countdown to Sunday's end (UTC)
		Until(() => icons[2].Image is Texture2D t && t.width == 180 && countdown[0].m_text != null && countdown[0].m_text != "");
		Assert.True(actif.enabled && header.enabled);
		Assert.False(inactif.enabled || headerEmpty.enabled);
		// Friends are listed by score, highest first, and unused lines show '-' and no icon.
		Assert.Equal(new[] { "Bob", "Cid", "Ana", "-" }, Array.ConvertAll(names[..4], t => t.m_text));
		Assert.Equal(new[] { "900", "500", "300", "-" }, Array.ConvertAll(scores[..4], t => t.m_text));
		Assert.Equal(new[] { new Color(0, 0, 1, 1), new Color(0, 1, 0, 1), new Color(1, 0, 0, 1) }, Array.ConvertAll(icons[..3], i => ((Texture2D)i.Image).GetPixel(90, 90)));
		Assert.Null(icons[3].Image);
		var now = DateTime.UtcNow;
		// Time left until the end of Sunday, UTC: on a Wednesday (3), (7 - 3) % 7 + 1 = 5 days
		// after today's date is the following Monday at 00:00; on a Sunday (0) it is 1 day.
		var left = now.Date.AddDays((7 - (int)now.DayOfWeek) % 7 + 1) - now;
		var shown = new TimeSpan(int.Parse(countdown[0].m_text), int.Parse(countdown[1].m_text), int.Parse(countdown[2].m_text), int.Parse(countdown[3].m_text));
		// The shown countdown may lag the computed one by up to 5 s or lead it by up to 1 s.
		Assert.InRange((left - shown).TotalSeconds, -1, 5);

		status = null;
		NetworkInterface.UnlinkFromFacebook(account.mNetworkId, account.mNetworkSecret, s => status = s);
		Until(() => status != null);
		Assert.Equal("OK", status);
		// Unlinking clears the token on the server.
		Assert.Null(user.FbToken);

		// The recommendation counts as done once the account's fb_recommended marker is set.
		game.FacebookRecommend();
		Until(() => account.test_marker("fb_recommended"));
	}
}
