/*
 * Persistent singleton that owns the player's account and everything read from or written to it:
 * time scale and game mode, the bike's look, scores, server registration and the Facebook link,
 * the three current missions and the achievements. Awake loads the account and builds the mission
 * triggers, so it must run before other members touch m_account. Gameplay reports through the
 * cb_mission_* and cb_achievement_* callbacks, and a ride's end goes through mission_evolve and
 * ajuste_scores. A change only sets m_dirty, and Update saves the account whenever that flag is
 * set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Stockage;

// what counts for an achievement
public enum EAchievementEvent
{
	meters,		// distance ridden
	coins,		// coins caught on the track
	power,		// power-ups and revivals used
	mission,	// missions done
	shop,		// visits to the shop
	product		// products bought (all, or the one named)
}

// an achievement of the game: its definition, and the event that feeds it
[Serializable]
public class GameAchievement : AchievementDef
{
	public EAchievementEvent trigger;
	/// <summary>
	/// Left empty, the achievement counts every event of its trigger; once set, only events naming
	/// that product code count.
	/// </summary>
	public string product;
}

public class Game : MonoBehaviour
{
	/// <summary>
	/// Held weakly so a destroyed Game reads as empty and Instance searches the scene again.
	/// </summary>
	static Weak<Game> s_instance;

	const string c_account_id = "player";
	const float c_slow_scale = 0.5f;

	// inspector data
	public Catalogue.Catalogue	m_catalogue = new Catalogue.Catalogue();
	public ProductIcon[]		m_icons = new ProductIcon[0];
	public ProductModel[]		m_shopModels = new ProductModel[0];
	public StuntsOnModel[]		m_AllowedStunts = new StuntsOnModel[0];
	public CoinsPerFigure[]		m_CoinsPerFigure = new CoinsPerFigure[0];
	/// <summary>
	/// Set s uses entries 3s to 3s+2, and MissionSets divides by three, so entries past the last
	/// full set are never used: seven entries give two sets.
	/// </summary>
	public MissionDef[]			m_missions = new MissionDef[0];			// three per set
	public MissionTranslation[]	m_missionTexts = new MissionTranslation[0];	// one text per mission, same order
	public GameAchievement[]	m_achievements = new GameAchievement[0];	// state i in the account is for achievement i
	public UserSound			m_SoundMission = new UserSound();
	public AudioSource			m_inGameZik;
	public string				m_DefaultWebServiceUrl = "127.0.0.1";

	[NonSerialized] public Account m_account;
	[NonSerialized] public int m_last_coins_grabbed = -1;	// coins of the last ride, negative before the first one ends

	EGameMode m_mode = EGameMode.splash;
	bool m_pause, m_slow;
	EBikeAppearance m_bike_visual;
	/// <summary>
	/// Rebuilt by mission_load; slot i goes with missionMeasure(i+1) in the account and with text i
	/// of mission_text.
	/// </summary>
	MissionTrigger[] m_triggers = new MissionTrigger[3];
	/// <summary>
	/// m_registering lets one register run at a time; m_score_sending keeps a second score upload
	/// from starting before the first one answers.
	/// </summary>
	bool m_registering, m_score_sending;

	public static Game Instance {
		get {
			if (!s_instance)
				s_instance = FindObjectOfType<Game>();
			return s_instance;
		}
	}

	void Awake()
	{
		// A second Game destroys itself, so the first one, kept by DontDestroyOnLoad, keeps the
		// account and the subscriptions. If Instance already found this very object, Target equals
		// this and setup goes on.
		if (s_instance && s_instance.Target != this) {
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);

		// GameMode calls Stop and Play on this source, so one is found or added here.
		if (m_inGameZik == null) m_inGameZik = GetComponent<AudioSource>();
		if (m_inGameZik == null) m_inGameZik = gameObject.AddComponent<AudioSource>();

		m_account = AccountManager.Load(c_account_id);
		// An account saved when fewer achievements were defined is grown with fresh states, so
		// index i is valid for every definition: three saved states and five definitions add
		// states 3 and 4. A longer saved array is kept as it is.
		if (m_account.m_achievements.Length < m_achievements.Length) {
			int n = m_account.m_achievements.Length;
			Array.Resize(ref m_account.m_achievements, m_achievements.Length);
			for (int i = n; i < m_achievements.Length; ++i)
				m_account.m_achievements[i] = new AchievementState();
		}
		m_bike_visual = BikeWanted;
		mission_load();

		// Removed in OnDestroy, so a destroyed Game is not called on sign-in.
		GPGManager.authenticationSucceededEvent += cb_gpg_authenticated;
	}

	void Start()
	{
		NetworkInterface.Facebook.Init();
		StartCoroutine(register());
	}

	void OnDestroy()
	{
		GPGManager.authenticationSucceededEvent -= cb_gpg_authenticated;
	}

	void Update()
	{
		if (m_account != null && m_account.m_dirty)
			AccountManager.Save(m_account);
	}

	#region modes and time
	public SystemLanguage Language {
		get { return Application.systemLanguage; }
	}

	public bool Pause {
		get { return m_pause; }
		// Pause wins over Slow: paused gives 0, otherwise slow gives c_slow_scale, otherwise 1.
		set { m_pause = value; Time.timeScale = m_pause ? 0f : m_slow ? c_slow_scale : 1f; }
	}

	public bool Slow {
		get { return m_slow; }
		// Goes through the Pause setter, so the time scale is recomputed and the pause state is
		// kept.
		set { m_slow = value; Pause = m_pause; }
	}

	public BikeMove Bike {
		// Searched again on each read; null when no bike exists.
		get { return FindObjectOfType<BikeMove>(); }
	}

	static T find_any<T>() where T : UnityEngine.Object
	{
		// Resources.FindObjectsOfTypeAll also returns inactive objects, which FindObjectOfType
		// skips. GameMode needs this to find the pattern or tutorial object it is about to switch
		// on. Gives the first one found, or null.
		foreach (UnityEngine.Object o in Resources.FindObjectsOfTypeAll(typeof(T)))
			return (T)o;
		return null;
	}

	// the one main level shows the menu, a ride or the tutorial
	public EGameMode GameMode {
		get { return m_mode; }
		set {
			m_mode = value;
			// Every mode change leaves slow motion.
			Slow = false;
			// Any mode that is not a ride or the tutorial shows the HOME page over a stopped
			// scene, with the music off.
			if (!Riding) {
				Pause = true;		// the scene stands still behind the menu
				m_inGameZik.Stop();
				UI.GoPage("HOME");
				return;
			}
			bool tuto = m_mode == EGameMode.tutorial;
			UI.GoPage("HudMenu");
			GameplayPatterns patterns = find_any<GameplayPatterns>();
			TutorialTriggerManager tutorial = find_any<TutorialTriggerManager>();
			// Only one of the two is active: track patterns for a ride, tutorial triggers for the
			// tutorial.
			if (patterns != null) patterns.gameObject.SetActive(!tuto);
			if (tutorial != null) tutorial.gameObject.SetActive(tuto);

			// The tutorial always shows wipe3, while a ride shows the equipped bike; this is where
			// a look chosen through BikeWanted becomes the one ridden.
			apply_visual(tuto ? EBikeAppearance.wipe3 : BikeWanted);
			// Only a scored ride rebuilds the missions from the account and resets per-ride
			// achievement counters. Since reported_progress is not reset, a per-ride achievement
			// flags a sync only when a single ride goes past what was already reported.
			if (!tuto) {
				mission_load();
				foreach (MissionTrigger t in m_triggers) t.start_game();
				for (int i = 0; i < m_achievements.Length; ++i)
					if (m_achievements[i].perRide) m_account.m_achievements[i].accumulator = 0;
			}
			BikeMove bike = Bike;
			if (bike != null) {
				bike.reset_stm();
				bike.hud.reset_tuto_buttons();
				// a ride waits on the start panel (missions, read afresh as it shows), the tutorial starts at once
				UIBaseItem start_panel = UI.SubItem<UIBaseItem>(bike.hud, "CadrePause");
				// Turned off first, so a ride re-enables it even if it was already on, and its
				// enabling runs again; the tutorial leaves it off.
				start_panel.enabled = false;
				start_panel.enabled = !tuto;
			}
			if (tuto && tutorial != null) tutorial.reset();
			if (!tuto && patterns != null) patterns.reset();
			// A ride starts paused behind the start panel, and the tutorial runs at once. Slow was
			// cleared above, so the unpaused scale is 1.
			Pause = !tuto;
			m_inGameZik.Play();
		}
	}
	#endregion

	#region bike and shop
	public string BikeEquipment {
		get { return m_account.get_key("bike"); }
		set { m_account.set_key("bike", value); }
	}

	// the appearance of the bike equipped or bought (shop): shown at once when set, ridden from the next ride
	public EBikeAppearance BikeWanted {
		get { return BikeAppearance.FromCode(BikeEquipment); }
		// Changes only what is shown and does not write the "bike" key, so the next ride shows
		// whatever that key then gives.
		set { apply_visual(value); }
	}

	// the appearance shown
	public EBikeAppearance BikeVisual {
		get { return m_bike_visual; }
	}

	void apply_visual(EBikeAppearance appearance)
	{
		m_bike_visual = appearance;
		GameObject go = GameObject.Find("Bike Appearance");
		if (go == null)
			return;
		BikeAppearance ba = go.GetComponent<BikeAppearance>();
		// not_applicable and not_defined leave the current look as it is; the rider's body is
		// still applied.
		if (appearance != EBikeAppearance.not_applicable && appearance != EBikeAppearance.not_defined)
			ba.Appearance = appearance;
		string rider = m_account.get_key("rider");
		// Takes the body of the shop model named by the account's "rider" key; when several models
		// match, the last one wins.
		foreach (ProductModel pm in m_shopModels)
			if (pm.productName == rider && pm.body != EBikerBody.not_defined)
				ba.BikerBody = pm.body;
	}

	public uint CoinsForFigure(string figure)
	{
		// Uses the first figure that matches; an unknown figure earns 0.
		foreach (CoinsPerFigure cpf in m_CoinsPerFigure)
			if (cpf.figure == figure)
				return (uint)cpf.coins;
		return 0;
	}

	public Catalogue.Good find_good(string productcode)
	{
		foreach (Catalogue.Good g in m_catalogue.goods)
			if (g.productcode == productcode)
				return g;
		return null;
	}

	public int random(int n)
	{
		// Unity's integer Range leaves out its upper bound, so the result runs from 0 to n-1.
		return UnityEngine.Random.Range(0, n);
	}

	// word wrap into 'lines' lines of at most 'width' characters ('%' breaks words too); what does not fit is cut
	public static string[] format(string text, int width, int lines)
	{
		// Every line starts empty, so unused lines come back as empty strings, never null; a null
		// text gives all empty lines.
		string[] result = new string[lines];
		for (int i = 0; i < lines; ++i) result[i] = string.Empty;
		int n = 0;
		foreach (string word in (text ?? string.Empty).Split(new char[] { ' ', '%', '\n' }, StringSplitOptions.RemoveEmptyEntries)) {
			string w = word;
			// A word too long for an empty line is cut at width, and the rest goes on the next
			// line: width 4 and 3 lines turn "abcdefghij" into "abcd", "efgh", "ij". Once n
			// reaches lines, every later word is dropped: width 5 and 2 lines turn "abc defgh
			// ijklm" into "abc", "defgh".
			while (n < lines && w.Length > 0) {
				if (result[n].Length == 0 && w.Length > width) {
					result[n++] = w.Substring(0, width);
					w = w.Substring(width);
				} else if (result[n].Length + w.Length + (result[n].Length > 0 ? 1 : 0) <= width) {
					result[n] = (result[n].Length > 0) ? result[n] + " " + w : w;
					w = string.Empty;
				} else {
					++n;
				}
			}
		}
		return result;
	}

	// buy a pack from the store: done(true) once paid
	public void iap_buy(Catalogue.Good good, Action<bool> done)
	{
		// Declared before being set, so each handler, through end, can unsubscribe both of them.
		Action<GooglePurchase> paid = null;
		Action<string> failed = null;
		Action<bool> end = (f_success) => {
			GoogleIABManager.purchaseSucceededEvent -= paid;
			GoogleIABManager.purchaseFailedEvent -= failed;
			done(f_success);
		};
		// Success events for other products are ignored, but any failure event ends the purchase
		// with false, since a failure carries only a message.
		paid = (p) => { if (p.productId == good.productcode) end(true); };
		failed = (error) => { Debug.Log("purchase of " + good.productcode + " failed: " + error); end(false); };
		GoogleIABManager.purchaseSucceededEvent += paid;
		GoogleIABManager.purchaseFailedEvent += failed;
		GoogleIAB.purchaseProduct(good.productcode);
	}
	#endregion

	#region scores
	static long week(DateTime d) { return (long)Math.Floor((d - new DateTime(2001, 1, 1)).TotalDays / 7); }	// weeks from Monday to Sunday
	/// <summary>
	/// Gives one number per calendar month, growing by one each month: December of year y gives
	/// 12y+12 and January of y+1 gives 12y+13.
	/// </summary>
	static int month(DateTime d) { return d.Year * 12 + d.Month; }

	// best, week and month scores from the last ride; the best one goes to the server once
	public void ajuste_scores()
	{
		Account a = m_account;
		DateTime now = DateTime.UtcNow;
		// m_score is the ride just finished; the new best brings its record_date, which
		// send_best_score compares with sync_date.
		if (a.m_score.distance > a.m_best_score.distance) {
			a.m_best_score = a.m_score;
			a.m_dirty = true;
		}
		// A week or month record from an earlier period is cleared before the comparison, so it
		// cannot block this ride; an empty record (distance 0) is left alone.
		if (a.m_score_week.distance != 0 && week(a.m_score_week.record_date) != week(now)) {
			a.m_score_week = new Score();
			a.m_dirty = true;
		}
		// The ride counts only if it was recorded in the current week and beats the week's record.
		if (week(a.m_score.record_date) == week(now) && a.m_score.distance > a.m_score_week.distance) {
			a.m_score_week = a.m_score;
			a.m_dirty = true;
		}
		if (a.m_score_month.distance != 0 && month(a.m_score_month.record_date) != month(now)) {
			a.m_score_month = new Score();
			a.m_dirty = true;
		}
		if (month(a.m_score.record_date) == month(now) && a.m_score.distance > a.m_score_month.distance) {
			a.m_score_month = a.m_score;
			a.m_dirty = true;
		}
		send_best_score();
	}

	void send_best_score()
	{
		Score best = m_account.m_best_score;
		// Skipped while unregistered, while an upload is pending, when there is no best distance,
		// or when the best was synced after it was recorded.
		if (!NetworkInterface.IsRegistered || m_score_sending || best.distance <= 0 || best.sync_date >= best.record_date)
			return;
		m_score_sending = true;
		NetworkInterface.SetScore(m_account.mNetworkId, m_account.mNetworkSecret, best.distance, (status) => {
			m_score_sending = false;
			// The sync date is set only if the best is still the one that was sent; a better ride
			// recorded in the meantime is not marked and goes out on a later call.
			if (status == "OK" && m_account.m_best_score.record_date == best.record_date) {
				m_account.m_best_score.sync_date = DateTime.UtcNow;
				m_account.m_dirty = true;
			}
		});
	}
	#endregion

	#region online
	IEnumerator register()
	{
		while (m_registering)
			yield return null;
		if (NetworkInterface.IsRegistered)
			yield break;
		m_registering = true;
		// The id and secret are kept only on "OK"; on failure the account stays as it was, and the
		// next call to register tries again.
		yield return NetworkInterface.Register((status, id, secret) => {
			if (status == "OK") {
				m_account.mNetworkId = id;
				m_account.mNetworkSecret = secret;
				m_account.m_dirty = true;
			}
		});
		m_registering = false;
		// Called after every attempt, so a best score held back while unregistered goes out once
		// registration succeeds.
		send_best_score();
	}

	public bool fb_connected()
	{
		// Looks only at the token stored after a successful server link, not at the plugin's
		// session.
		return !string.IsNullOrEmpty(m_account.mFacebookToken);
	}

	public void LinkToFacebook()
	{
		StartCoroutine(link_to_facebook());
	}

	IEnumerator link_to_facebook()
	{
		// Waits for registration, because the link needs the server id and secret.
		yield return StartCoroutine(register());
		if (!NetworkInterface.IsRegistered)
			yield break;
		string token = null;
		yield return NetworkInterface.Facebook.Connect(new string[] { "publish_actions" }, FacebookSessionDefaultAudience.Friends,
			(status, t, permissions) => { if (status == "OK") token = t; });
		// No token means the Facebook connection did not succeed, and nothing is stored.
		if (token == null)
			yield break;
		yield return NetworkInterface.LinkToFacebook(m_account.mNetworkId, m_account.mNetworkSecret, token, (status, t, expiration) => {
			if (status != "OK")
				return;
			// Keeps the token returned by the server link, not the one from Connect; the "bonus
			// facebook" marker is set the first time only.
			m_account.mFacebookToken = t;
			if (!m_account.test_marker("bonus facebook"))
				m_account.set_marker("bonus facebook");
			m_account.m_dirty = true;
		});
	}

	public void FacebookRecommend()
	{
		NetworkInterface.Facebook.Recommend((status) => {
			if (status == "OK" && !m_account.test_marker("fb_recommended"))
				m_account.set_marker("fb_recommended");
		});
	}
	#endregion

	#region missions
	/// <summary>
	/// The tutorial counts as riding for the HUD, pause and music, but mission_event still ignores
	/// its events.
	/// </summary>
	bool Riding { get { return m_mode == EGameMode.game || m_mode == EGameMode.tutorial; } }

	int MissionSets { get { return m_missions.Length / 3; } }

	/// <summary>
	/// A currentSet past the last set stays on the last one. With no full set this gives -1, so
	/// mission_load makes three plain triggers with threshold 1 and mission_text returns empty.
	/// </summary>
	int MissionSet { get { return Mathf.Min(m_account.m_missionstate.currentSet, MissionSets - 1); } }

	static MissionTrigger make_trigger(Stockage.MissionTrigger kind)
	{
		switch (kind) {
		case Stockage.MissionTrigger.runner:		return new MissionTriggerRunner();
		case Stockage.MissionTrigger.runner_total:	return new MissionTriggerRunnerTotal();
		case Stockage.MissionTrigger.spender:		return new MissionTriggerSpender();
		case Stockage.MissionTrigger.collector:		return new MissionTriggerCollector();
		case Stockage.MissionTrigger.stunt:			return new MissionTriggerStunt();
		case Stockage.MissionTrigger.use:			return new MissionTriggerUse();
		case Stockage.MissionTrigger.bike:			return new MissionTriggerBike();
		// Any kind not listed gets MissionTriggerBikeAll.
		default:									return new MissionTriggerBikeAll();
		}
	}

	// the three missions of the current set, with the measures kept in the account
	public void mission_load()
	{
		MissionState ms = m_account.m_missionstate;
		int[] measures = { ms.missionMeasure1, ms.missionMeasure2, ms.missionMeasure3 };
		for (int i = 0; i < 3; ++i) {
			MissionDef def = (MissionSet >= 0) ? m_missions[MissionSet * 3 + i] : null;
			MissionTrigger t = (def != null) ? make_trigger(def.KindOfTrigger) : new MissionTrigger();
			t.Threshold = (def != null) ? def.Threshold : 1;
			t.NameOfItemToCount = (def != null) ? def.NameOfItemToCount : null;
			t.currentvalue = measures[i];
			t.tbl_id = i;
			m_triggers[i] = t;
		}
	}

	void mission_save()
	{
		MissionState ms = m_account.m_missionstate;
		ms.missionMeasure1 = m_triggers[0].currentvalue;
		ms.missionMeasure2 = m_triggers[1].currentvalue;
		ms.missionMeasure3 = m_triggers[2].currentvalue;
		m_account.m_dirty = true;
	}

	// end of a scored ride: measures kept; a finished set gives way to the next one
	public void mission_evolve()
	{
		mission_save();
		MissionState ms = m_account.m_missionstate;
		// Measures are saved first, so they survive whether or not the set changes. The set moves
		// on only when all three missions are finished and a further set exists, and it starts
		// with fresh measures; on the last set, finished missions stay as they are.
		if (mission_finished(0) && mission_finished(1) && mission_finished(2) && ms.currentSet + 1 < MissionSets) {
			ms.currentSet++;
			ms.missionMeasure1 = ms.missionMeasure2 = ms.missionMeasure3 = 0;
			mission_load();
		}
	}

	// the text in the player's language, else in English
	public string mission_text(int i)
	{
		int id = MissionSet * 3 + i;
		string text = null, english = null;
		foreach (MissionTranslation mt in m_missionTexts) {
			// Translations too short for this mission are skipped. When several share a language,
			// the last one wins, and an empty text in the player's language falls back to English.
			if (id < 0 || id >= mt.info.Length)
				continue;
			if (mt.language == Language) text = mt.info[id];
			if (mt.language == SystemLanguage.English) english = mt.info[id];
		}
		return string.IsNullOrEmpty(text) ? (english ?? string.Empty) : text;
	}

	public bool mission_finished(int i) { return m_triggers[i].Finished; }

	/// <summary>
	/// Gives the ratio as a whole percent, floored and clamped: 0.996 gives 99 and 1.2 gives 100.
	/// </summary>
	public int mission_ratio(int i) { return Mathf.Clamp(Mathf.FloorToInt(100f * m_triggers[i].Ratio), 0, 100); }

	public void mission_unlock(int i)
	{
		// Saved at once, since an unlock can happen outside a ride.
		m_triggers[i].unlock();
		mission_save();
	}

	// each event feeds the three missions; in the menu (shop) the measures are kept at once, in a ride at its end
	void mission_event(Action<MissionTrigger> e)
	{
		if (m_mode == EGameMode.tutorial)
			return;
		foreach (MissionTrigger t in m_triggers) e(t);
		// During a ride the measures stay in the triggers until mission_evolve saves them; in the
		// menu, as when spending in the shop, they are saved at once.
		if (!Riding) mission_save();
	}

	public void cb_mission_move(int meters)		{ mission_event(t => t.move(meters)); }
	public void cb_mission_stunt(string stunt)	{ mission_event(t => t.stunt(stunt)); }
	public void cb_mission_collect(int coins)	{ mission_event(t => t.collect(coins)); }
	public void cb_mission_spend(int coins)		{ mission_event(t => t.spend(coins)); }
	public void cb_mission_use()				{ mission_event(t => t.use()); }
	public void cb_mission_endgame()			{ mission_event(t => t.end_game()); }
	#endregion

	#region achievements
	void achievement_event(EAchievementEvent e, int amount, string product)
	{
		for (int i = 0; i < m_achievements.Length; ++i) {
			GameAchievement def = m_achievements[i];
			if (def.trigger != e || (!string.IsNullOrEmpty(def.product) && def.product != product))
				continue;
			AchievementState st = m_account.m_achievements[i];
			st.accumulator += amount;
			// Flags a sync only when whole units go past what was last reported.
			if (achievement_units(i) > st.reported_progress)
				st.need_board_sync = true;
		}
	}

	int achievement_units(int i)
	{
		GameAchievement def = m_achievements[i];
		// Counts whole units reached, capped at neededUnits, and treats a unitValue below 1 as 1:
		// unitValue 100, accumulator 250 and neededUnits 10 give 2.
		return Mathf.Min(def.neededUnits, m_account.m_achievements[i].accumulator / Mathf.Max(1, def.unitValue));
	}

	public void cb_achievement_advance_some_meters(int meters)	{ achievement_event(EAchievementEvent.meters, meters, null); }
	public void cb_achievement_touch_coin(int coins)			{ achievement_event(EAchievementEvent.coins, coins, null); }
	public void cb_achievement_on_use_power()					{ achievement_event(EAchievementEvent.power, 1, null); }
	public void cb_achievement_on_mission_done()				{ achievement_event(EAchievementEvent.mission, 1, null); }
	public void cb_achievement_on_enter_shop()					{ achievement_event(EAchievementEvent.shop, 1, null); }
	public void cb_achievement_buy_product(Catalogue.Good good)	{ achievement_event(EAchievementEvent.product, 1, good.productcode); }

	void cb_gpg_authenticated(string param)
	{
		sync_achievements();
	}

	// progress (reportChanges) or unlocks reach Play Games once signed in
	public void sync_achievements()
	{
		if (!PlayGameServices.isSignedIn())
			return;
		for (int i = 0; i < m_achievements.Length; ++i) {
			GameAchievement def = m_achievements[i];
			AchievementState st = m_account.m_achievements[i];
			if (!st.need_board_sync)
				continue;
			int units = achievement_units(i);
			// Incremental achievements get only the new units: reported 2 and now 5 increments by
			// 3.
			if (def.reportChanges && units > st.reported_progress) {
				PlayGameServices.incrementAchievement(def.code, units - st.reported_progress);
				st.reported_progress = units;
			} else if (!def.reportChanges && units >= def.neededUnits && st.reported_progress < units) {
				PlayGameServices.unlockAchievement(def.code, true);
				st.reported_progress = units;
			}
			// The flag is cleared even when nothing was sent, so an unfinished non-incremental
			// achievement waits for the next event that raises its units.
			st.need_board_sync = false;
			m_account.m_dirty = true;
		}
	}
	#endregion
}
