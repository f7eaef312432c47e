// Stand-in for the prime31 Facebook plugin (FacebookCombo, FacebookManager, Facebook.instance, Prime31.P31Error/HTTPVerb):
// no network; login opens a local session with a made-up token, the graph answers "me" and the friends'
// scores given to it (stand-in only), posts are kept for the tests to read.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Prime31;

namespace Prime31
{
	public class P31Error
	{
		public string message;
		public P31Error(string message) { this.message = message; }
	}

	public enum HTTPVerb { GET }
}

public enum FacebookSessionDefaultAudience { Friends }

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<P31Error> reauthorizationFailedEvent;

	internal static void raise_session_opened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
	internal static void raise_login_failed(P31Error e) { if (loginFailedEvent != null) loginFailedEvent(e); }
	internal static void raise_reauthorization_succeeded() { if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent(); }
	internal static void raise_reauthorization_failed(P31Error e) { if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(e); }
}

public static class FacebookCombo
{
	static bool s_initialized;
	static string s_token;

	public static void init() { s_initialized = true; }

	/// <summary>
	/// The real plugin goes through Facebook's login; here a session opens at once, and the only
	/// failure is a missing init call.
	/// </summary>
	public static void login()
	{
		if (!s_initialized) {
			FacebookManager.raise_login_failed(new P31Error("Facebook is not initialized"));
			return;
		}
		s_token = "local-" + Guid.NewGuid().ToString("N");
		FacebookManager.raise_session_opened();
	}

	public static bool isSessionValid() { return s_token != null; }

	public static string getAccessToken() { return isSessionValid() ? s_token : string.Empty; }

	public static void reauthorizeWithPublishPermissions(string[] perms, FacebookSessionDefaultAudience defaultAudience)
	{
		if (!isSessionValid()) {
			FacebookManager.raise_reauthorization_failed(new P31Error("no open session"));
			return;
		}
		FacebookManager.raise_reauthorization_succeeded();
	}
}

public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	class Friend { public string id, firstName, pictureUrl; public long score; }
	readonly List<Friend> m_friends = new List<Friend>();

	// stand-in only: the messages posted
	public readonly List<string> posts = new List<string>();

	// stand-in only: a friend's score as Facebook's score table would hold it (same id: replaced)
	public void setFriendScore(string id, string firstName, string pictureUrl, int score)
	{
		m_friends.RemoveAll(f => f.id == id);
		m_friends.Add(new Friend { id = id, firstName = firstName, pictureUrl = pictureUrl, score = score });
	}

	// stand-in only
	public void clearFriendScores() { m_friends.Clear(); }

	public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		switch (graphPath) {
		case "me":
			if (!FacebookCombo.isSessionValid())
				completionHandler("no open session", null);
			else
				completionHandler(null, new Dictionary<string, object> { { "id", "me" }, { "name", "Local Player" } });
			break;
		case "fql":
			object q;
			int limit = int.MaxValue;
			if (parameters != null && parameters.TryGetValue("q", out q)) {
				// Facebook evaluates the FQL query itself; this stub reads only the LIMIT and
				// returns the friends given to setFriendScore, highest score first.
				Match m = Regex.Match(q.ToString(), @"LIMIT (\d+)");
				if (m.Success) limit = int.Parse(m.Groups[1].Value);
			}
			List<Friend> best = new List<Friend>(m_friends);
			best.Sort((a, b) => b.score.CompareTo(a.score));
			if (best.Count > limit) best.RemoveRange(limit, best.Count - limit);
			List<object> scores = new List<object>(), infos = new List<object>();
			foreach (Friend f in best) {
				scores.Add(new Dictionary<string, object> { { "user_id", f.id }, { "value", f.score } });
				infos.Add(new Dictionary<string, object> { { "uid", f.id }, { "first_name", f.firstName }, { "pic_square", f.pictureUrl } });
			}
			completionHandler(null, new Dictionary<string, object> { { "data", new List<object> {
				new Dictionary<string, object> { { "name", "friends_score" }, { "fql_result_set", scores } },
				new Dictionary<string, object> { { "name", "friends_info" }, { "fql_result_set", infos } } } } });
			break;
		default:
			completionHandler("unknown graph path " + graphPath, null);
			break;
		}
	}

	public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
	{
		posts.Add(message);
		completionHandler(null, new Dictionary<string, object> { { "id", "post " + posts.Count } });
	}
}
