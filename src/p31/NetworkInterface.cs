/*
 * Wraps the game's server calls and Facebook calls as coroutines run on Game.Instance, so callers
 * can yield on the returned YieldInstruction. Each public static method starts a private routine
 * that builds a request object, yields until that object finishes, then calls the handler with
 * "OK", "ERROR" or an error text, plus any parsed result. Server requests go through WebService,
 * which builds the query string and keeps the response. The Facebook helpers subscribe to plugin
 * events or pass a callback, then check a done flag once per frame.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public abstract class NetworkInterface {
	/// <summary>
	/// Registration is judged only by whether the account holds a network id.
	/// </summary>
	public static bool IsRegistered { get { return Game.Instance.m_account.mNetworkId != null; } }
	
	// Utils
	private static YieldInstruction StartCoroutine (IEnumerator routine) { return Game.Instance.StartCoroutine(routine); }
	

	//
	// App
	//
	public static YieldInstruction GetAppVersion (Action<string, int, string> completionHandler) {
		return StartCoroutine(GetAppVersionRoutine(completionHandler));
	}
	/// <summary>
	/// Reads a plain-text file of key=value lines over HTTP. VersionCode is parsed as an int and
	/// VersionDisplayCode is kept as text; other lines and empty lines are ignored, and a missing
	/// key leaves 0 or null. A body of just "VersionCode=7" yields ("OK", 7, null). The handler is
	/// called without a null check, so one must be given.
	/// </summary>
	private static IEnumerator GetAppVersionRoutine (Action<string, int, string> completionHandler) {
		string url = "http://" + Game.Instance.m_DefaultWebServiceUrl + "/version.txt";
		WWW www = new WWW(url);

		yield return www;

		// A failed download reports ("ERROR", -1, null) without reading the body.
		if (www.error != null) {
			completionHandler("ERROR", -1, null);
		}
		else {
			int newVersionCode = 0; string newVersionDisplay = null;
			string[] lines = www.text.Split('\n');
			foreach (string line in lines) {
				string[] entry = line.Split('=');
				switch (entry[0]) {
				case "VersionCode": newVersionCode = int.Parse(entry[1]); break;
				case "VersionDisplayCode": newVersionDisplay = entry[1]; break;
				}
			}
			completionHandler("OK", newVersionCode, newVersionDisplay);
		}
	}
	
	//
	// User
	//
	public static YieldInstruction Register (Action<string, string, string> completionHandler) {
		return StartCoroutine(RegisterRoutine(completionHandler));
	}
	private static IEnumerator RegisterRoutine (Action<string, string, string> completionHandler) {
		
		WebService registerRequest = new WebService("register");
		yield return registerRequest.Send(true);
		
		if (registerRequest.Success) {
			// On success the server replies "id,secret"; the first field goes to the handler as
			// the network id and the second as the secret. The handler must not be null.
			string[] credentials = registerRequest.Result.Split(',');
			string networkId = credentials[0];
			string networkSecret = credentials[1];
			completionHandler("OK", networkId, networkSecret);
		}
		else {
			completionHandler("ERROR", null, null);
		}
	}
	
	//
	// Scores
	//
	public static YieldInstruction SetScore (string userId, string userSecret, int score, Action<string> completionHandler) {
		return StartCoroutine(SetScoreRoutine(userId, userSecret, score, completionHandler));
	}
	private static IEnumerator SetScoreRoutine (string userId, string userSecret, int score, Action<string> completionHandler) {
		
		// Parameters are appended in order, so the query ends in &user_id=, &secret= and &score=,
		// with the score turned to text.
		WebService setScoreRequest = new WebService("set_score")
			.AddParameter("user_id", userId)
			.AddParameter("secret", userSecret)
			.AddParameter("score", score);
		yield return setScoreRequest.Send(true);
		
		// Here the handler is optional. Success means only that the HTTP request raised no error;
		// the reply body is not inspected.
		if (completionHandler != null) {
			if (setScoreRequest.Success) {
				completionHandler("OK");
			}
			else {
				completionHandler("ERROR");
			}
		}
	}
	
	//
	// Facebook link
	//
	public static YieldInstruction LinkToFacebook (string userId, string userSecret, string token, Action<string, string, object> completionHandler) {
		return StartCoroutine(LinkToFacebookRoutine(userId, userSecret, token, completionHandler));
	}
	private static IEnumerator LinkToFacebookRoutine (string userId, string userSecret, string token, Action<string, string, object> completionHandler) {
		
		WebService linkToFacebookRequest = new WebService("fb_link")
			.AddParameter("user_id", userId)
			.AddParameter("secret", userSecret)
			.AddParameter("fb_token", token);
		yield return linkToFacebookRequest.Send(true);
		
		if (completionHandler != null) {
			if (linkToFacebookRequest.Success) {
				// The reply is "token,seconds", with seconds counted from the Unix epoch;
				// "abc,3600" gives token abc and an expiration one hour after the epoch, passed
				// boxed as object.
				string[] tokenInfo = linkToFacebookRequest.Result.Split(',');
				token = tokenInfo[0];
				DateTime expiration = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(long.Parse(tokenInfo[1]));
				completionHandler("OK", token, expiration);
			}
			else {
				completionHandler("ERROR", null, null);
			}
		}
	}
	
	public static YieldInstruction UnlinkFromFacebook (string userId, string userSecret, Action<string> completionHandler) {
		return StartCoroutine(UnlinkFromFacebookRoutine(userId, userSecret, completionHandler));
	}
	private static IEnumerator UnlinkFromFacebookRoutine (string userId, string userSecret, Action<string> completionHandler) {
		
		WebService unlinkFromFacebookRequest = new WebService("fb_unlink")
			.AddParameter("user_id", userId)
			.AddParameter("secret", userSecret);
		yield return unlinkFromFacebookRequest.Send(true);
		
		// The handler is optional in both branches.
		if (unlinkFromFacebookRequest.Success) {
			if (completionHandler != null) {
				completionHandler("OK");
			}
		}
		else if (completionHandler != null) {
			completionHandler("ERROR");
		}
	}
	
	//
	// Picture
	//
	public static YieldInstruction GetPicture (string url, Action<string, Texture2D> completionHandler) {
		return StartCoroutine(GetPictureRoutine(url, completionHandler));
	}
	/// <summary>
	/// Downloads the url as a texture and passes null on error; the handler must not be null.
	/// </summary>
	private static IEnumerator GetPictureRoutine (string url, Action<string, Texture2D> completionHandler) {
		GetPictureRequest request = new GetPictureRequest(url);
		yield return request.Get();
		if (request.Success) {
			completionHandler("OK", request.Picture);
		}
		else {
			completionHandler("ERROR", null);
		}
	}
	
	//
	// Facebook
	//
	public abstract class Facebook
	{
		//
		// Init
		//
		public static YieldInstruction Init (Action completionHandler) {
			return StartCoroutine(InitRoutine(completionHandler));
		}
		public static YieldInstruction Init () {
			return Init(null);
		}

		/// <summary>
		/// The routine has no yield before its end, so Unity runs it to completion inside
		/// StartCoroutine, and init and the handler both finish before Init returns.
		/// </summary>
		private static IEnumerator InitRoutine (Action completionHandler) {
			FacebookCombo.init();
			if (completionHandler != null) {
				completionHandler();
			}
			yield break;
		}
		
		//
		// Test Token
		//
		public static YieldInstruction TestToken (Action<string> completionHandler) {
			return StartCoroutine(TestTokenRoutine(completionHandler));
		}
		/// <summary>
		/// Checks the current session with a GET on the graph path me; on failure the plugin's
		/// error text is passed on instead of "ERROR".
		/// </summary>
		private static IEnumerator TestTokenRoutine (Action<string> completionHandler) {
			
			FacebookGraphRequest request = GetTestTokenRequest();
			yield return request.Send();
			if (completionHandler != null) {
				if (request.Success) {
					completionHandler("OK");
				}
				else {
					completionHandler(request.Error);
				}
			}
		}
		private static FacebookGraphRequest GetTestTokenRequest () {
			return new FacebookGraphRequest {
				Path = "me",
				Verb = Prime31.HTTPVerb.GET,
			};
		}

		
		
		//
		// Connect
		//
		public static YieldInstruction Connect (string[] permissions, FacebookSessionDefaultAudience defaultAudience, Action<string, string, string[]> completionHandler) {
			return StartCoroutine(ConnectRoutine(permissions, defaultAudience, completionHandler));
		}
		public static YieldInstruction Connect (FacebookSessionDefaultAudience defaultAudience, Action<string, string, string[]> completionHandler) {
			return Connect(null, defaultAudience, completionHandler);
		}
		
		/// <summary>
		/// Success here means the login and the publish reauthorization that follows it both
		/// succeeded. The token comes from the reauthorization step, and the handler receives the
		/// permissions that were requested, not a list read back from the service.
		/// </summary>
		private static IEnumerator ConnectRoutine (string[] permissions, FacebookSessionDefaultAudience defaultAudience, Action<string, string, string[]> completionHandler) {
			
			FacebookConnector connector = new FacebookConnector();
			yield return connector.Connect(permissions, defaultAudience);

			if (completionHandler != null) {
				if (connector.Success) {
					completionHandler("OK", connector.Token, permissions);
				}
				else {
					completionHandler("ERROR", null, null);
				}
			}
		}
		
		//
		// Re-authorization
		//
		public static YieldInstruction Reauthorize (string[] permissions, FacebookSessionDefaultAudience defaultAudience, Action<string, string, string[]> completionHandler) {
			return StartCoroutine(ReauthorizeRoutine(permissions, defaultAudience, completionHandler));
		}
		public static YieldInstruction Reauthorize (FacebookSessionDefaultAudience defaultAudience, Action<string, string, string[]> completionHandler) {
			return Reauthorize(null, defaultAudience, completionHandler);
		}
		/// <summary>
		/// Asks for publish permissions on an existing session without logging in first.
		/// </summary>
		private static IEnumerator ReauthorizeRoutine (string[] permissions, FacebookSessionDefaultAudience defaultAudience, Action<string, string, string[]> completionHandler) {
			
			FacebookConnector connector = new FacebookConnector();
			yield return connector.Reauthorize(permissions, defaultAudience);

			if (completionHandler != null) {
				if (connector.Success) {
					completionHandler("OK", connector.Token, permissions);
				}
				else {
					completionHandler("ERROR", null, null);
				}
			}
		}
		
		//
		// Recommend
		//
		public static YieldInstruction Recommend (Action<string> completionHandler) {
			return StartCoroutine(RecommendRoutine(completionHandler));
		}
		/// <summary>
		/// Posts a fixed wall message whose link and image point at the configured web service
		/// host.
		/// </summary>
		private static IEnumerator RecommendRoutine (Action<string> completionHandler) {
			
			FacebookRecommendRequest request = new FacebookRecommendRequest();
			yield return request.Send();

			if (completionHandler != null) {
				if (request.Success) {
					completionHandler("OK");
				}
				else {
					completionHandler("ERROR");
				}
			}
		}
		
		//
		// High scores
		//
		public static YieldInstruction GetHighScores (Action<string, object> completionHandler) {
			return StartCoroutine(GetHighScoresRoutine(completionHandler));
		}
		private static IEnumerator GetHighScoresRoutine (Action<string, object> completionHandler) {
			
			// Asks for the top 10 scores; on failure the handler gets the plugin's raw error
			// payload instead of a message.
			FacebookHighScoresRequest request = new FacebookHighScoresRequest(10);
			yield return request.Send();
			
			if (completionHandler != null) {
				if (request.Success) {
					completionHandler("OK", request.Result);
				}
				else {
					completionHandler("ERROR", request.ErrorInfo);
				}
			}
		}
		
		protected Facebook ()
		{

		}
	}
	
	/// <summary>
	/// Read-only leaderboard row; its fields are set only through the constructor.
	/// </summary>
	public struct HighScore {
		private string mId;
		private string mFirstname;
		private string mPictureUrl;
		private int mScore;
		
		public string Id { get {return mId;} }
		public string Firstname { get {return mFirstname;} }
		public string PictureUrl { get {return mPictureUrl;} }
		public int Score { get {return mScore;} }

		public HighScore (string id, string firstname, string pictureUrl, int score) {
			mId = id;
			mFirstname = firstname;
			mPictureUrl = pictureUrl;
			mScore = score;
		}
	}
	
	//
	// Utils
	//
	internal class WebService {
		private string mService;
		/// <summary>
		/// Query text that starts empty and grows with each AddParameter call.
		/// </summary>
		private string mParameters;
		
		private string mError;
		private string mResult;
		
		private bool mSuccess;

		public string Error { get {return mError;} }
		public string Result { get {return mResult;} }

		public bool Success { get {return mSuccess;} }

		public WebService (string service) {
			mService = service;
			mParameters = string.Empty;
			
			mSuccess = false;
		}
		/// <summary>
		/// Appends "&amp;name=value" with both parts URL-escaped and returns this so calls can
		/// chain; value goes through ToString, so 5 becomes "5".
		/// </summary>
		public WebService AddParameter (string name, object value) {
			mParameters += "&" + WWW.EscapeURL(name) + "=" + WWW.EscapeURL(value.ToString());
			return this;		
		}

		/// <summary>
		/// secure selects https over http. Nothing resets mSuccess, mResult or mError, so they
		/// describe the first send that finished.
		/// </summary>
		public YieldInstruction Send (bool secure) {
			return StartCoroutine(ExecuteRoutine(secure));
		}
		
		private IEnumerator ExecuteRoutine (bool secure) {
			// For example, service set_score with score 5 gives the scheme, then the host, then
			// "?service=set_score&score=5".
			WWW request = new WWW((secure ? "https://" : "http://") + Game.Instance.m_DefaultWebServiceUrl + "?service=" + mService + mParameters);
			
			yield return request;
			
			// On error only Error is set; Success stays false and Result stays null.
			if (request.error != null) {
				mError = request.error;
				yield break;
			}
			
			mSuccess = true;
			mResult = request.text;
		}
	}
	
	internal class FacebookConnector {
		private bool mDone;
		private bool mSuccess;
		private string mError;
		
		private string mToken;
		
		public bool Success { get {return mSuccess;} }
		public string Error { get {return mError;} }
		public string Token { get {return mToken;} }
		
		public FacebookConnector ()
		{

		}
		
		//
		// Sign In
		//
		public YieldInstruction Connect (string[] permissions, FacebookSessionDefaultAudience defaultAudience) {
			return StartCoroutine(ConnectRoutine(permissions, defaultAudience));
		}
		public YieldInstruction Connect (FacebookSessionDefaultAudience defaultAudience) {
			return StartCoroutine(ConnectRoutine(null, defaultAudience));
		}
		
		/// <summary>
		/// Handlers are subscribed before login is called, so an event raised during that call is
		/// still caught. The loop then checks mDone once per frame and ends only after one of the
		/// two events fires.
		/// </summary>
		private IEnumerator ConnectRoutine (string[] permissions, FacebookSessionDefaultAudience defaultAudience) {
			mDone = false;
			FacebookManager.sessionOpenedEvent += FacebookSessionOpenHandler;
			FacebookManager.loginFailedEvent += FacebookLoginFailHandler;
			FacebookCombo.login();
			
			while (!mDone) {
				yield return null;
			}
			// The manager's events are static, so unsubscribing stops later login events from
			// reaching this instance.
			FacebookManager.sessionOpenedEvent -= FacebookSessionOpenHandler;
			FacebookManager.loginFailedEvent -= FacebookLoginFailHandler;
			// A successful login leads straight into publish reauthorization, which clears mDone
			// and overwrites mSuccess and mToken, so the final state is that of the
			// reauthorization.
			if (mSuccess) {
				yield return Reauthorize (permissions, defaultAudience);
			}
		}
		
		/// <summary>
		/// Sets the token before mDone, so the waiting loop resumes only with a complete result.
		/// </summary>
		private void FacebookSessionOpenHandler () {
			LwDebug.Log("FacebookConnector : Session opened");
			mToken = FacebookCombo.getAccessToken();
			mSuccess = true;
			mDone = true;
		}
		private void FacebookLoginFailHandler (Prime31.P31Error error) {
			LwDebug.LogError("FacebookConnector : " + error.message);
			
			mSuccess = false;
			mDone = true;
		}
		
		//
		// Re-authorize
		//
		public YieldInstruction Reauthorize (string[] permissions, FacebookSessionDefaultAudience defaultAudience) {
			
			return StartCoroutine(ReauthorizeRoutine(permissions, defaultAudience));
		}
		
		/// <summary>
		/// Same wait pattern as login: subscribe, send the request, check mDone every frame, then
		/// unsubscribe.
		/// </summary>
		private IEnumerator ReauthorizeRoutine (string[] permissions, FacebookSessionDefaultAudience defaultAudience) {
			mDone = false;
			FacebookManager.reauthorizationFailedEvent += FacebookReauthorizationFailedHandler;
			FacebookManager.reauthorizationSucceededEvent += FacebookReauthorizationSucceededHandler;
			
			FacebookCombo.reauthorizeWithPublishPermissions(permissions,defaultAudience);
			
			while (!mDone) {
				yield return null;
			}
			FacebookManager.reauthorizationFailedEvent -= FacebookReauthorizationFailedHandler;
			FacebookManager.reauthorizationSucceededEvent -= FacebookReauthorizationSucceededHandler;
		}
		
		private void FacebookReauthorizationSucceededHandler () {
			LwDebug.Log("FacebookConnector : reauthorization succeeded");
			mSuccess = true;
			mToken = FacebookCombo.getAccessToken();
			mDone = true;
		}
		
		/// <summary>
		/// Keeps the plugin message as Error; any token from an earlier login stays in mToken while
		/// Success becomes false.
		/// </summary>
		private void FacebookReauthorizationFailedHandler (Prime31.P31Error obj) {
			LwDebug.LogError("FacebookConnector : reauthorization failed " + obj.ToString());
			
			mSuccess = false;
			mError = obj.message;
			mDone = true;
		}
	}
	
	/// <summary>
	/// Generic graph call. Path defaults to me and Verb starts at the enum's zero value until set.
	/// </summary>
	public class FacebookGraphRequest {
		private string mPath = "me";
		private Dictionary<string, object> mParams = new Dictionary<string, object>();
		private Prime31.HTTPVerb mVerb;

		private bool mDone;
		private bool mSuccess;
		private string mError;
		private object mResult;

		public string Path { get{return mPath;} set{mPath = value;} }
		public Prime31.HTTPVerb Verb { get{return mVerb;} set{mVerb = value;} }
		public bool Success { get {return mSuccess;} }
		public string Error { get {return mError;} }
		public object Result { get {return mResult;} }

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so each parameter name may be added only once.
		/// </summary>
		public FacebookGraphRequest AddParam (string key, object value) {
			mParams.Add(key, value);
			return this;
		}
		
		public YieldInstruction Send () {
			return StartCoroutine(RequestRoutine());
		}

		private IEnumerator RequestRoutine () {
			// An empty parameter set is sent as null rather than as an empty dictionary.
			Dictionary<string, object> p = (mParams.Count > 0) ? mParams : null;
			
			global::Facebook.instance.graphRequest(mPath, mVerb, p, RequestCompletionHandler);
			
			while (!mDone) {yield return null;}
		}
		/// <summary>
		/// Result is stored even on error, so it holds whatever the plugin returned with the error.
		/// </summary>
		private void RequestCompletionHandler (string error, object result) {
			if (error == null) {
				mSuccess = true;
			}
			else {
				mError = error;
			}
			mResult = result;
			
			mDone = true;
		}
	}
	
	/// <summary>
	/// Same done-flag pattern as FacebookGraphRequest, around a single wall post.
	/// </summary>
	internal class FacebookRecommendRequest {
		
		private bool mDone;
		private bool mSuccess;
		private string mError;
		private object mResult;

		public bool Success { get {return mSuccess;} }
		public string Error { get {return mError;} }
		public object Result { get {return mResult;} }
		
		public FacebookRecommendRequest () {

		}
		
		public YieldInstruction Send () {
			return StartCoroutine(SendRoutine());
		}
		
		private IEnumerator SendRoutine () {

			global::Facebook.instance.postMessageWithLinkAndLinkToImage("Download BMX Ride & Run on Android and iOS", "https://" + Game.Instance.m_DefaultWebServiceUrl + "?service=get_app", "Download BMX Ride & Run on Android and iOS", "http://" + Game.Instance.m_DefaultWebServiceUrl + "/res/images/logo_post_fb.png", "RUN and HURRY UP as fast as you can in a paradisiac landscape!", SendCompletionHandler);
			
			while (!mDone) {yield return null;}
		}
		private void SendCompletionHandler (string error, object result) {

			if (error == null) {
				mSuccess = true;
			} else {
				mError = error;
			}
			mResult = result;
			
			mDone = true;
		}
	}
	
	internal class FacebookHighScoresRequest {
		private int mNumScores;
		
		private bool mDone;
		private bool mSuccess;
		private string mError;
		private object mErrorInfo;
		
		private HighScore[] mResult;
		
		public int NumScores { get {return mNumScores;} }
		public bool Success { get {return mSuccess;} }
		public string Error { get {return mError;} }
		public object ErrorInfo { get {return mErrorInfo;} }
		/// <summary>
		/// Returns a new array on each read so callers cannot change the stored rows; read it only
		/// after a successful Send, since only success fills mResult.
		/// </summary>
		public HighScore[] Result { get { HighScore[] copy = new HighScore[mResult.Length]; mResult.CopyTo(copy, 0); return copy; } }

		public FacebookHighScoresRequest (int numScores) {
			mNumScores = numScores;
		}
		
		public YieldInstruction Send () {
			return StartCoroutine(SendRoutine());
		}
		
		private IEnumerator SendRoutine () {
			// Two named FQL queries run as one multiquery. friends_score takes up to mNumScores
			// user ids and values, highest first, from the player and their friends; friends_info
			// takes the first name and square picture for those ids.
			string multiquery = "{\"friends_score\" : \"SELECT user_id, value FROM score WHERE app_id = YOUR_FACEBOOK_APP_ID AND user_id IN ( SELECT uid2 FROM friend WHERE uid1 = me() ) OR user_id = me() ORDER BY value DESC LIMIT " + mNumScores + " OFFSET 0\", \"friends_info\" : \"SELECT uid, first_name, pic_square FROM user WHERE uid IN ( SELECT user_id FROM #friends_score )\" }";

			Dictionary<string, object> getParams = new Dictionary<string, object>();
			getParams.Add("q", multiquery);
			
			global::Facebook.instance.graphRequest("fql", Prime31.HTTPVerb.GET, getParams, CompletionHandler);
			
			while (!mDone) {yield return null;}
		}
		private void CompletionHandler (string error, object result) {
			if (error != null) {
				LwDebug.LogError(error);
				
				mSuccess = false;
				mError = error;
				mErrorInfo = result;
			} else {
				mSuccess = true;
				
				// The reply's data list holds one entry per named query, and entries are matched
				// by name, not by position.
				IDictionary jsobj = (IDictionary)result;
				IList dataList = jsobj["data"] as IList;
				
				IList friendsScores = null;
				IList friendsInfo = null;
				for (int i = 0; i < dataList.Count; ++i) {
					IDictionary response = dataList[i] as IDictionary;
					switch (response["name"] as string) {
						case "friends_score": friendsScores = response["fql_result_set"] as IList; break;
						case "friends_info": friendsInfo = response["fql_result_set"] as IList; break;
					}
				}
				
				// Parse into high scores array
				int nbResults = friendsScores.Count;
				mResult = new HighScore[nbResults];
				
				// Row i of friends_score is paired with row i of friends_info, so both result sets
				// must list users in the same order.
				for (int i = 0; i < nbResults; i++) {
					IDictionary highScoreInfo = friendsScores[i] as IDictionary;
					IDictionary highScoreFriendInfo = friendsInfo[i] as IDictionary;
					
					string id = highScoreInfo["user_id"] as string;
					string firstname = highScoreFriendInfo["first_name"] as string;
					string pictureUrl = highScoreFriendInfo["pic_square"] as string;
					// The score arrives as a boxed long and has to be unboxed as long before
					// narrowing to int; unboxing it directly as int would throw.
					int score = (int)((long)highScoreInfo["value"]);
					
					mResult[i] = new HighScore(id, firstname, pictureUrl, score);
				}
			}
			
			// Set last, after the result or error fields, so SendRoutine resumes only with a
			// finished request.
			mDone = true;
		}
	}

	//
	// Profile Picture
	//
	internal class GetPictureRequest {
		private bool mSuccess;
		private string mUrl;
		private Texture2D mPicture;
		
		public bool Success { get { return mSuccess; } }
		public string Url { get { return mUrl; } }
		public Texture2D Picture { get { return mPicture; } }
		
		public GetPictureRequest (string url) {
			mUrl = url;
		}
		
		public YieldInstruction Get () {
			return StartCoroutine(GetRoutine());
		}
		/// <summary>
		/// On an error Success is false and Picture stays null; otherwise the texture is decoded
		/// from the response.
		/// </summary>
		private IEnumerator GetRoutine () {
			WWW www = new WWW(mUrl);
			yield return www;
			if (www.error != null) {
				mSuccess = false;
			}
			else {
				mPicture = www.texture;
				mSuccess = true;
			}
		}
	}
}
