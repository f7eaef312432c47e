/*
 * Runs the Facebook panel: it shows an inactive frame until the network interface is registered
 * and Facebook is connected. It then starts a once-per-second countdown to the end of Sunday in
 * UTC and asks for friends' high scores. The score callback rebuilds the friend list, starts one
 * picture download per friend and shows the active frame. Each successful download crops its image
 * to a 180-pixel square and redraws the ten score rows. zoom2borders and zoom2fill are static
 * helpers that resample a texture into a square, by letterboxing or by centre cropping.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MenuFacebook : MonoBehaviour {
	private const string myapp = "YOUR_FACEBOOK_APP_ID";
	UIText	gui_days;
	UIText	gui_hours;
	UIText	gui_minutes;
	UIText	gui_seconds;
	UIBaseItem	gui_actif;
	UIBaseItem	gui_inactif;
	UIBaseItem	gui_connect_button;
	UIBaseItem	gui_header_time;
	UIBaseItem	gui_header_empty;

	void Start () {
		gui_header_time = UI.Item("HautCadreGauche");
		gui_header_empty = UI.Item("HautCadreGaucheVide");
		gui_header_time.enabled = false;
		gui_header_empty.enabled = true;
		gui_days =		UI.Item<UIText>("countdown days");
		gui_hours =		UI.Item<UIText>("countdown hours");
		gui_minutes =	UI.Item<UIText>("countdown minutes");
		gui_seconds =	UI.Item<UIText>("countdown seconds");
		gui_actif =		GetComponent<UIBaseItem>();
		gui_inactif =	UI.Item("cadreGaucheInactif");
		gui_connect_button = UI.SubItem<UIBaseItem>(gui_inactif, "BoutonFacebookConnexion");
		// The third connect line is hidden once the account carries the facebook bonus marker.
		UI.Item("fb connect line 3").enabled = !Game.Instance.m_account.test_marker("bonus facebook");
		
		CheckFacebookRegistration();
	}
	
	YieldInstruction CheckFacebookRegistration()
	{
		return StartCoroutine(CheckFacebookRegistrationRoutine());
	}
	
	IEnumerator CheckFacebookRegistrationRoutine()
	{
		gui_actif.enabled = false;
		gui_inactif.enabled = true;
		while (!NetworkInterface.IsRegistered || !Game.Instance.fb_connected()) yield return null;
		// Reached only when registration and the Facebook connection both hold, because the loop
		// above waits one frame at a time.
		gui_header_time.enabled = true; gui_header_empty.enabled = false; UpdateTime();
		NetworkInterface.Facebook.GetHighScores(GetScoreCompletionHandler);
	}
	
	
	void clear_time()
	{
		gui_days.m_text = "-";
		gui_hours.m_text = "--";
		gui_minutes.m_text = "--";
		gui_seconds.m_text = "--";
		mem_cntdown = System.TimeSpan.MaxValue;
	}
	
	/// <summary>
	/// Last countdown written to the labels. MaxValue never equals a computed countdown, so the
	/// first tick always writes them.
	/// </summary>
	System.TimeSpan mem_cntdown = System.TimeSpan.MaxValue;
	
	YieldInstruction UpdateTime()
	{
		return StartCoroutine(UpdateTimeRoutine());
	}
	
	IEnumerator UpdateTimeRoutine()
	{
		const float interval = 1F;
		// Real time since startup is used, so ticks go on whatever Time.timeScale is.
		float t0 = Time.realtimeSinceStartup;
		while (Game.Instance.fb_connected()) {
			// wait for next interval
			float t1 = t0;
			// Waits at least one second and, if the active frame is hidden, keeps waiting until it
			// is visible again.
			do {
				yield return null;
				t0 = Time.realtimeSinceStartup;
			}
			while (t0 - t1 < interval || !gui_actif.Visible);
			Debug.Log ("UPDATE TIME");
			// Takes today at 23:59:59.999 UTC and adds the days up to Sunday. DayOfWeek counts
			// Sunday as 0, so a Wednesday gives (7-3)%7 = 4 days, and a Sunday gives 0, counting
			// down to the end of that night.
			DateTime next_sunday = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 23, 59, 59, 999, DateTimeKind.Utc);
			int deltadays = ((7 - (int)next_sunday.DayOfWeek)%7);
			next_sunday = next_sunday.AddDays(deltadays);
			var cntdown = (next_sunday - DateTime.UtcNow);
			
			if (mem_cntdown != cntdown) {
				gui_days.m_text =	string.Format("{0:0}", cntdown.Days);
				gui_hours.m_text =	string.Format("{0:00}", cntdown.Hours);
				gui_minutes.m_text =	string.Format("{0:00}", cntdown.Minutes);
				gui_seconds.m_text =	string.Format("{0:00}", cntdown.Seconds);
				mem_cntdown = cntdown;
			}
		}
	}
	
	
	/// <summary>
	/// One friend's high-score entry; icon stays null until its picture download succeeds.
	/// </summary>
	public class FriendInfo {
		public string id;
		public string firstname;
		public int			score;
		public Texture		icon;
	}
	List<FriendInfo> m_friends = new List<FriendInfo>();
	
	void fill_gui()
	{
		int sz = m_friends.Count;
		int i = 0;
		for (i = 0; i < sz; i++) {
			var cf = m_friends[i];
			string sitem = string.Format("player line {0}", i);
			var tf = UI.Item(sitem);
			UI.SubItem<UIText>(tf, "player name").m_text = cf.firstname;
			UI.SubItem<UIText>(tf, "player score").m_text = cf.score.ToString();
			if (cf.icon != null) {
				var img = UI.SubItem<UIImageZoomed>(tf, "player icon");
				img.ImageGood = null;
				img.Image = cf.icon;
			}
		}
		for (; i < 10; i++) {
			string sitem = string.Format("player line {0}", i);
			var tf = UI.Item(sitem);
			UI.SubItem<UIText>(tf, "player name").m_text = "-";
			UI.SubItem<UIText>(tf, "player score").m_text = "-";
			var img = UI.SubItem<UIImageZoomed>(tf, "player icon");
			img.Image = null;
		}
	}
	
	/// <summary>
	/// Letterboxes obj into an edge-by-edge texture: the longer side is scaled to edge and the
	/// image is centred on black. For a 200x100 source and edge 180, a ratio of 0.9 gives 180x90,
	/// placed at y 45.
	/// </summary>
	public static Texture2D zoom2borders(int edge, Texture2D obj)
	{
		int w0 = obj.width;
		int h0 = obj.height;
		int l0 = Mathf.Max(w0, h0);
		float ratio = (float)edge / (float)l0;
		int w1 = (int)(ratio * w0);
		int h1 = (int)(ratio * h0);
		if (w1 > edge) w1 = edge;
		if (h1 > edge) h1 = edge;
		int x1 = (edge - w1)/2;
		int y1 = (edge - h1)/2;
		
		var pix1 = new Color[w1 * h1];
		for (int y = 0; y < h1; y++)
		{
			float v = (float)y / h1;
			for (int x = 0; x < w1; x++)
			{
				float u = (float)x / w1;
				pix1[x+y*w1] = obj.GetPixelBilinear(u, v);
			}
		}
		
		var dst = new Color[edge * edge];
		for (int i = 0; i < edge * edge; i++)
		{
			dst[i] = Color.black;
		}
		
		var t = new Texture2D(edge, edge, TextureFormat.RGB24, false, true);
		t.filterMode = FilterMode.Bilinear;
		t.anisoLevel = 1;
		t.wrapMode = TextureWrapMode.Clamp;			
		t.SetPixels(dst);
		t.SetPixels(x1, y1, w1, h1, pix1);
		// Apply uploads without mipmaps, and its second argument, true, drops the CPU copy, so
		// GetPixels can't read the result back.
		t.Apply(false, /*linear*/ true);
		return t;
	}

	/// <summary>
	/// Fills the square instead: the shorter side is scaled to edge and the centre is cropped. For
	/// 200x100 and edge 180, a ratio of 1.8 gives 360x180, and sampling starts at x 90, so u starts
	/// at 0.25.
	/// </summary>
	public static Texture2D zoom2fill(int edge, Texture2D obj)
	{
		int w0 = obj.width;
		int h0 = obj.height;
		int l0 = Mathf.Min(w0, h0);
		float ratio = (float)edge / (float)l0;
		int w1 = (int)(ratio * w0);
		int h1 = (int)(ratio * h0);
		if (w1 < edge) w1 = edge;
		if (h1 < edge) h1 = edge;
		int x1 = (w1 - edge)/2;
		int y1 = (h1 - edge)/2;
		
		var dst = new Color[edge * edge];
		for (int j = 0; j < edge; j++)
		{
			float v = (float)(j+y1) / h1;
			for (int k = 0; k < edge; k++)
			{
				float u = (float)(k+x1) / w1;
				dst[k + j * edge] = obj.GetPixelBilinear(u, v);
			}
		}
		var t = new Texture2D(edge, edge, TextureFormat.RGB24, false, true);
		t.filterMode = FilterMode.Bilinear;
		t.anisoLevel = 1;
		t.wrapMode = TextureWrapMode.Clamp;
		t.SetPixels(dst);
		t.Apply(false, /*linear*/ true);
		return t;
	}
	
	void GetScoreCompletionHandler(string status, object result)
	{
		LwDebug.Log("GETSCORECOMPLETIONHANDLER : " + status);
		
		if (status == "OK")
		{
			NetworkInterface.HighScore[] friendScores = result as NetworkInterface.HighScore[];
			
			// A successful reply replaces the whole list. On failure the old list is kept and is
			// still drawn below.
			m_friends.Clear();
			for (int i = 0; i < friendScores.Length; i++)
			{
				NetworkInterface.HighScore currentFriend = friendScores[i];
				
				// The picture download started below fills info.icon later, after the entry is
				// already in the list.
				FriendInfo info = new FriendInfo();
				info.firstname = currentFriend.Firstname;
				info.id = currentFriend.Id;
				info.score = currentFriend.Score;
				
				// Asynchronously get the player picture
				LoadFriendPicture(info, currentFriend.PictureUrl);
				LwDebug.Log("ADD FRIEND (" + info.firstname + ") => " + info.score);
				m_friends.Add(info);
			}
		}
		else
		{
			LwDebug.LogError("Cannot retrieve the high score");
		}

		gui_actif.enabled = true;
		gui_inactif.enabled = false;
		fill_gui();
	}
	
	YieldInstruction LoadFriendPicture(FriendInfo info, string pictureUrl)
	{
		return StartCoroutine(
			LoadFriendPictureRoutine(info, pictureUrl)
			);
	}
	
	IEnumerator LoadFriendPictureRoutine(FriendInfo info, string pictureUrl)
	{
		WWW www = new WWW(pictureUrl);
		
		// Wait until complete
		yield return www;
		
		// A failed download is dropped without notice and leaves icon null.
		if (www.error == null)
		{
			// Store the texture into the user info
			LwDebug.Log("Icon (" + info.firstname + ") LOADED");
			info.icon = zoom2fill(180, www.texture);
			
			// Update the display if needed
			fill_gui();
		}
	}
	
	
}
