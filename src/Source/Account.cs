using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

namespace Stockage
{
	/****************************************************************\
	 * Class AchievementState
	 *
	 * Class to store achievements state
	 */
	[System.Serializable]
	public class AchievementState
	{
		public int accumulator;
		public int reported_progress;
		public bool need_board_sync;
	}

	/****************************************************************\
	 * Class AchievementDef
	 *
	 * Class to define achievements
	 */
	[System.Serializable]
	public class AchievementDef
	{
		public int   neededUnits;
		public int   unitValue;
		public bool  reportChanges;
		public bool  perRide;
		public string code;
	}

	/****************************************************************\
	 * Class AchievementInfo
	 *
	 * class that define an achievement's desc
	 */
	[System.Serializable]
	public class AchievementInfo
	{
		public string name;
		public string desc;
	}

	/****************************************************************\
	 * Class AchievementTranslation
	 *
	 * class that define a language related achievement translation
	 */
	[System.Serializable]
	public class AchievementTranslation
	{
		public SystemLanguage language;
		public AchievementInfo[] info;
	}

	/****************************************************************\
	 * Class MissionState
	 *
	 * Class to store missions state
	 */
	[System.Serializable]
	public class MissionState
	{
		public int currentSet;
		public int missionMeasure1;
		public int missionMeasure2;
		public int missionMeasure3;
		
		/*************************************************************\
		 * Constructor MissionState
		 *
		 * initialize a new mission state
		 */
		public MissionState()
		{
			currentSet = 0;
			missionMeasure1 = 0;
			missionMeasure2 = 0;
			missionMeasure3 = 0;
		}
	}

	/****************************************************************\
	 * Class MissionDef
	 *
	 * Class to define missions
	 */
	[System.Serializable]
	public class MissionDef
	{
		public MissionTrigger	KindOfTrigger;
		public int				Threshold;
		public string			NameOfItemToCount;
	}

	/****************************************************************\
	 * Class MissionTranslation
	 *
	 * class that define a language related missions translation
	 */
	[System.Serializable]
	public class MissionTranslation
	{
		public SystemLanguage language;
		public string[] info;
	}

	/****************************************************************\
	 * Class Account
	 *
	 * class that own all individual data : achievements states,
	 * notifications, and other stuffs
	 */
	[System.Serializable]
	public class Account
	{
		/// <summary>
		/// Markers and key=value pairs share the m_attribs array below, so a plain marker must not
		/// contain '=' followed by a key used elsewhere.
		/// </summary>
		public string	m_user_id;
		private uint	m_coins;
		public float	m_sound_level;
		public bool		m_f_tournoi;
		public bool		m_f_depassement;
		public bool		m_f_rappel;
		public AchievementState[] m_achievements;
		public MissionState  m_missionstate;
		public Score	m_best_score;
		public Score	m_score_week;
		public Score	m_score_month;
		public Score	m_score;
		public int[]	m_notifs;
		public string[]	m_attribs;
		public string	mNetworkId;
		public string	mNetworkSecret;
		public string	mFacebookToken;
		public bool		mRated;
		
		/// <summary>
		/// Never saved, so a loaded account starts clean; Load and Save set it explicitly anyway.
		/// </summary>
		[NonSerialized] // do not serialize that member
		public bool m_dirty;
		
		/*************************************************************\
		 * Delegate CoinsChangedHandler
		 */
		public delegate void CoinsChangedHandler(uint newcoins);

		/*************************************************************\
		 * Event CoinsChanged
		 */
		[field:System.NonSerialized]
		public event CoinsChangedHandler CoinsChanged;

		/*************************************************************\
		 * Property Coins
		 */
		public uint Coins
		{
			// CoinsChanged and m_dirty fire only on a real change; setting the same value does
			// nothing.
			get { return m_coins; }
			set {
				if (m_coins != value) {
					m_coins = value;
					m_dirty = true;
					if (CoinsChanged != null) {
						CoinsChanged(m_coins);
					}
				}
			}
		}

		/*************************************************************\
		 * method test_marker
		 *
		 * look in the attribs array wether the given marker is set or
		 * not
		 */
		public bool test_marker(string code) {
			// Exact match only, so a "key=value" entry never counts as a marker of that key.
			foreach (string marker in m_attribs) {
				if (marker == code) {
					return true;
				}
			}
			return false;
		}

		/*************************************************************\
		 * method set_marker
		 *
		 * set the gived string in the attribs array
		 */
		public void set_marker(string code)
		{
			// Appends without checking for duplicates, so calling it twice stores the marker
			// twice.
			List<string> test = new List<string>(m_attribs);
			test.Add(code);
			m_attribs = test.ToArray();
			
			m_dirty = true;
		}

		/*************************************************************\
		 * method get_counter
		 *
		 * search in the attribs a pair marker=num, and return the
		 * num or zero if not found
		 */
		public int get_counter(string marker)
		{
			// The trailing '=' keeps "boost" from matching "booster=3". A non-numeric value makes
			// int.Parse throw.
			string st = marker+"=";
			
			foreach (string entry in m_attribs) {
				if (entry.StartsWith(st)) {
					return int.Parse(entry.Substring(st.Length));
				}
			}
			
			return 0;
		}

		/*************************************************************\
		 * method set_counter
		 *
		 * store a new value for the pair marker=num
		 */
		public void set_counter(string marker,int num)
		{
			string st = marker+"=";
			// Negative values are stored as 0, e.g. set_counter("x",-5) stores "x=0".
			num = Mathf.Clamp(num,0,int.MaxValue);
			for(int i = 0; i < m_attribs.Length; ++i) {
				string entry = m_attribs[i];
				if (entry.StartsWith(st)) {
					m_attribs[i] = st+num.ToString();
					m_dirty = true;
					return;
				}
			}
			
			// add marker there if not found
			set_marker(st+num.ToString());
		}

		/*************************************************************\
		 * method dec_counter
		 *
		 * decrement the existing pair marker=num if the value is
		 * greater than zero
		 */
		public bool dec_counter(string marker)
		{
			string st = marker+"=";
			for(int i = 0; i < m_attribs.Length; ++i) {
				string entry = m_attribs[i];
				if (entry.StartsWith(st)) {
					int value = int.Parse(entry.Substring(st.Length));
					// Returns false both when the counter is missing and when it is already 0,
					// leaving the entry unchanged.
					if (value <= 0) {
						return false;
					}
					value = Mathf.Clamp(value-1,0,int.MaxValue);
					m_attribs[i] = st+value.ToString();
					m_dirty = true;
					return true;
				}
			}
			
			return false;
		}

		/*************************************************************\
		 * method get_key
		 *
		 * search and return the value of key=value, or null
		 */
		public string get_key(string key)
		{
			// Returns null when the key is absent, but "" when it is stored with an empty value.
			string st = key+"=";
			
			foreach (string marker in m_attribs) {
				if (marker.StartsWith(st)) {
					return marker.Substring(st.Length);
				}
			}
			
			return null;
		}

		/*************************************************************\
		 * method set_key
		 *
		 * search and update the value of key=value, or create that
		 * pair of not found
		 */
		public void set_key(string key,string val)
		{
			string st = key+"=";
			for(int i = 0; i < m_attribs.Length; ++i) {
				string marker = m_attribs[i];
				if (marker.StartsWith(st)) {
					m_attribs[i] = st+val;
					m_dirty = true;
					return;
				}
			}
			
			// add marker there if not found
			set_marker(st+val);
		}
	}

	/****************************************************************\
	 * Class AccountManager
	 *
	 * The static class that can save and load account
	 */
	static public class AccountManager
	{
		/*************************************************************\
		 * Method Create
		 */
		static public Account Create()
		{
			Account player = new Account();
			player.m_user_id = string.Empty;
			player.m_sound_level = 0.5f;
			player.Coins = 0;
			// Must be non-null before the set_* calls below, which all iterate m_attribs.
			player.m_attribs = new string[0];
			player.m_dirty = true;
			
			// Fixed 20 slots; achievement indices are expected to stay below 20.
			player.m_achievements = new AchievementState[20];
			for(int i = 0; i < 20; ++i)
				player.m_achievements[i] = new AchievementState();

			player.m_missionstate = new MissionState();
			
			// Fixed 5 notification slots, all starting at 0.
			player.m_notifs = new int[5];
			
			// "wipe3" is both the selected bike value and an owned marker; both entries are
			// needed. The same holds for the rider.
			player.set_key("bike","wipe3");
			player.set_marker("wipe3");
			player.set_marker("rider body white");
			player.set_key("rider","rider body white");
			player.set_counter("revival",3);
			player.set_counter("teleport",3);
			player.set_counter("superteleport",3);
			player.set_counter("booster",3);
			player.set_counter("invincible",3);

			player.m_f_depassement = false;
			player.m_f_rappel = true;
			player.m_f_tournoi = false;
			return player;
		}
		
		/*************************************************************\
		 * Method Load
		 */
		static public Account Load(string userid)
		{
			// ouvre le fichier "<userid>.db" dans le répertoire
			// de données de l'utilisateur et le décrypte
			// puis le désérialise
			// retourne le résultat
			
			try
			{
				// One file per user id: <persistentDataPath>/<userid>.db.
				string path = Application.persistentDataPath + '/' + userid + ".db";
				if (!System.IO.File.Exists(path)) {
					throw new FileLoadException("no account yet");
				}
				
				// A wrong signature makes decrypt return null. Any failure in this block,
				// including a missing file, falls to the catch and yields a fresh account.
				Account p = (Account)BinaryStorage.FromBytes(
					Crypto.decrypt(System.IO.File.ReadAllBytes(path))
				);
				
				if (p == null) {
					throw new Exception("bad account format");
				}
				
				p.m_dirty = false;
				
				return p; // the loaded account file
			}
			catch
			{
				// fabrique un nouveau compte
				Debug.Log("nouveau compte");
				// Create leaves m_dirty true, so the fresh account is written on the next save.
				Account player = Create();
				player.m_user_id = userid;
				return player;
			}
		}
		
		/*************************************************************\
		 * Method Save
		 */
		static public bool Save(Account account)
		{
			// serialize l'object
			// crypte le resultat
			// ouvre un fichier "<userid>.db" dans le répertoire
			// de donnée de l'utilisateur en écriture
			// écrit le resultat
			
			try
			{
				// Cleared before writing; the catch sets it back so a failed save is retried.
				account.m_dirty = false;
				
				byte[] serialized = BinaryStorage.ToBytes(account);
				string path = Application.persistentDataPath + '/' + account.m_user_id + ".db";
				System.IO.File.WriteAllBytes(path,Crypto.encrypt(serialized));

				return true; // success
			}
			catch 
			{
				// A null account throws above and lands here, so Save returns false instead of
				// throwing.
				if (account != null) {
					account.m_dirty = true;
				}
				return false; // sorry
			}
		}
	}
}
