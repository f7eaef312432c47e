using UnityEngine;
using System;
using System.Collections.Generic;

public class BikeMove : MonoBehaviour {
	
	const float inclinaisonbike = 0.0f;				// inclinaison des roues, au repos (sur le plan)
	const float dist_ralentissement = 50f;			// distance de prévention du début du ralentissement avant la limite de fin de duration des power-ups
	const float slowdownmargin = 10f;				// en degrés, ou en Km/h, seuil de too fast ou too slow sur le grain du feedback sonore
	const float brakeacc = 200f;					// accélération max possible du freinage lors de RAZ de speedup
	Transform roueAv;								// roue av
	Transform roueAr;								// roue ar
	Collider colliderAV,colliderAR;					// collider des roues
	public float[] track_depths;					// (renseigne par createpisteMeshColliders) entre 0 et 8 valeurs de longueurs de pistes successives (<0: piste pas cree, 0: start, 1: trampo, autre: piste lambda)
	
	// controle du mouvement
	internal bool f_contact_av,f_contact_ar;		// contact des deux roues
	internal bool f_wheel_collision,f_body_collision;	// collision d'une roue ou du corps avec un composant (pas le sol)
	internal bool f_tremplin,f_jump;				// saut
	internal bool f_shake,f_roll_left,f_roll_right,f_prev_track,f_next_track;		// autres levées de drapeaux
	internal float twist;							// mise en torsion du guidon
	internal BikeStateMachine stm;					// machine d'état principale du controleur velo
	internal AnimControl2 anim_controller;			// controleur audio ET video
	internal HudTest hud;							// lien avec le furon
	internal BikeSounds sound;						// sons associés souris droite
	internal bool f_need_ground_fx;					// demande effet sonore rebondissement sur les tremplins
	
	public Transform m_FallingBike = null;			// collision velo au sol
	public Transform m_FallingGuy = null;			// collision cycliste au sol

	public bool d_ContactAv,d_ContactAr;			// debugging =false
	public bool d_WheelCollides,d_BodyCollides;		// debugging =false
	public bool d_Tremplin;							// debugging =false
	internal uint grabbed_coins;					// number of coins
	internal int distance_atteinte;					// longueur parcourue
	internal uint stunt_coins;						// coins liees aux hauts faits accumulees depuis dernier figure (entiers)
	public string d_CurrentState = string.Empty;	// etat actif
	
	// helpers
	Vector3 start_pos;
	Quaternion start_rot;
	internal Transform m_transform;
	internal Rigidbody m_body;
	
	uint old_grabbed_coins;
	float bias;										// bias can tweak the atlases to reduce fillreate
	
	int fps_lastframe;								// frame index lors du dernier update mesure
	int fps_integrator;								// integration des fps
	int fps_max;									// fps max
	
	int position_measure;
	bool f_mem;										// juste un indicateur de mémorisation pour reset_euler
	Vector3 mem_euler;								// mémorisation angle : régularisation de l'angle avec une valeur précédente

	// reglages des couples et impulsions
	[Range(0f, 1000f)]
	public float m_airTorque = 100f;
	[Range(0f, 500f)]
	public float m_manualTorque = 100f;
	[Range(0f, 1000f)]
	public float m_manualTorquePulse = 300f;
	[Range(0f, 500f)]
	public float m_jumpPulse = 200f;
	[Range(0f, 2000f)]
	public float m_flipPulse = 1000f;
	[Range(0f, 2000f)]
	public float m_frontFlipPulse = 1000f;
	[Range(0f, 500f)]
	public float m_flipControl = 100f;
	[Range(0f, 360f)]
	public float speedrot = 90f;					// vitesse de correction du cap, en degres par seconde
	internal int idtrack = 1;						// piste courante
	
	
	/////////////////////////////////////////////////////////////////////////////////////////////////
	#region power-ups
	
	// durée de vie des différents modes en MÈTRES
	public float m_InvincibleDistance = 500f;
	public float m_BoostDistance = 750f;
	public float m_TeleportDistance = 750f;
	public float m_BigTeleportDistance = 1500f;
	public float m_TeleportSpeed = 100f;                                       //kmh
	public float m_BoostSpeed = 75f;                                              //kmh
	public float m_RevivalDistance = 12f;
	
	
	public RunningMode RunMode {
		get { return m_run_mode; } 
		// exit_special_mode forces m_run_mode back to normal, so the new value must be stored
		// after it and before enter_special_mode, which reads it.
		set { exit_special_mode(); m_run_mode = value; enter_special_mode(); }
	}
	
	public bool ThroughCollisions {
		// Layer collision ignoring is global to the physics scene and affects every body on the
		// bike and obstacle layers until it is reset. endgame and exit_special_mode set it back.
		get { return Physics.GetIgnoreLayerCollision(LayerMask.NameToLayer("bike"), LayerMask.NameToLayer("obstacle")); }
		set { Physics.IgnoreLayerCollision(LayerMask.NameToLayer("bike"), LayerMask.NameToLayer("obstacle"), value); }
	}
	
	public bool ThroughTrampoline {
		get { return Physics.GetIgnoreLayerCollision(LayerMask.NameToLayer("bike"), LayerMask.NameToLayer("tremplin")); }
		set { Physics.IgnoreLayerCollision(LayerMask.NameToLayer("bike"), LayerMask.NameToLayer("tremplin"), value); }
	}

	RunningMode m_run_mode = RunningMode.normal;				// power up en cours
	float m_fxPositionLimite;									// poisition limite pour quitter le mode

	GameObject bubble_object;									// bubble effect: gameobject
	MeshRenderer bubble_mesh;									// bubble effect: mesh enable/disable
	bool bubble_active;											// bubble effect: etat actif
	Transform bubble_refnode;									// bubble effect: noeud de suivi du velo
	Transform bubble_node;										// bubble effect: noeud pour suivre le velo
	
	bool f_flamme;												// etat logique flamme
	SpriteLibrary trail_library;								// texture atlas
	GameObject trail_object;									// conteneur sprite
	Sprite trail_sprite;										// SPRITE element de la trainee
	internal float trail_alpha;									// utilise en transparence sur les re-apparitions, puis devient 1
	float trail_alpha_mem = -1000f;								// valeur en cours de alpha sur la texture
	Transform trail_transform;									// noeud des deux objets
	internal bool trail_follows;								// autorisation de mise à jour du positionnement au vol
	
	#endregion

	/////////////////////////////////////////////////////////////////////////////////////////////////
	public event Action OnTimeOut;		// activée par timeout
	
	public event Action<string> MoveChanged;	// informe des changements de mouvements
	public void raise_move_change(string message) {
		if (MoveChanged != null)
			MoveChanged(message);
	}
	
	internal List<string> played_stunts = new List<string>();	// figures realisees depuis la derniere evaluation
	
	// credite les coins des figures realisees
	internal void rate_stunt() {
		// stunt_coins is multiplied by coin_factor, which is 2 with the coins booster marker. The
		// HUD shows only the last stunt, and only if it earned coins.
		grabbed_coins += coin_factor * stunt_coins;
		string last_stunt = string.Empty;
		foreach (string stunt in played_stunts) {
			last_stunt = stunt;
			Game.Instance.cb_mission_stunt(stunt);
		}
		if (stunt_coins > 0)
			hud.good_stunt(last_stunt);
		played_stunts.Clear();
		stunt_coins = 0;
	}
	
	// amortit la reception au sol sur la roue arriere
	internal void amortir_reception() {
		// With the rear wheel down, spin is stopped and any downward speed is cancelled. Upward
		// speed is kept.
		if (f_contact_ar)
			m_body.angularVelocity = Vector3.zero;
		Vector3 velocity = m_body.velocity;
		float vertical = Vector3.Dot(Vector3.up, velocity);
		if (vertical < 0f && f_contact_ar) {
			velocity.y = 0f;
			m_body.velocity = velocity;
		}
	}
	
	// fin de partie : enregistre le score si demande, puis remet le velo au depart
	public void endgame(bool f_scoring) {
		Game game = Game.Instance;
		if (f_scoring) {
			// When scoring, the coins and distance are saved before the common reset below zeroes
			// them.
			game.cb_mission_endgame();
			game.mission_evolve();
			uint coins = grabbed_coins;
			game.m_last_coins_grabbed = (int) coins;
			game.m_account.Coins += coins;
			game.m_account.m_score.distance = distance_atteinte;
			game.m_account.m_score.record_date = DateTime.UtcNow;
			game.m_account.m_score.sync_date = DateTime.MinValue;
			game.ajuste_scores();
		} else {
			grabbed_coins = 0;
			stunt_coins = 0;
			distance_atteinte = 0;
			game.mission_load();
		}
		StateFalling falling = stm.get_state<StateFalling>("falling");
		falling.revival();
		m_transform.position = start_pos;
		m_transform.rotation = start_rot;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>()) {
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}
		stm.go("fly");
		grabbed_coins = 0;
		distance_atteinte = 0;
		position_measure = 0;
		target_speed = 30f;
		stunt_coins = 0;
		played_stunts.Clear();
		f_wheel_collision = false;
		f_body_collision = false;
		foreach (AnimationState anim in animation) {
			anim.enabled = false;
			anim.time = 0f;
			anim.weight = 0f;
		}
		// All states are stopped first. Then SpeedMin gets full weight and Sample applies its pose
		// at once.
		animation["SpeedMin"].enabled = true;
		animation["SpeedMin"].time = 0f;
		animation["SpeedMin"].weight = 1f;
		animation.Sample();
		// Going through the setter restores layer collisions, the trail and the bubble to normal.
		RunMode = RunningMode.normal;
		Game.Instance.sync_achievements();
	}
	
	#region start
	void Awake() {
		m_transform = transform;
		m_body = rigidbody;
		sound = GetComponent<BikeSounds>();
		start_pos = m_transform.position;
		start_rot = m_transform.rotation;
	}
	void Start() {
		// Toggling requests both sprite sheets once and leaves dust selected. The first set always
		// applies because the trail is not yet initialised.
		Flammes = true;					// force load the dust
		Flammes = false;
		init_anims();
		reset_stm();
	}

	public void reset_stm() {
		bool istutorial = Game.Instance.GameMode == EGameMode.tutorial;
		roueAv = m_transform.Find("Help_Bike_Main/Help_Bike_Center/Help_BikeGuidon_Holder/Help_BikeGuidon_Anim/Help_Wheel_AV/BikeWipe_WheelAV");
		roueAr = m_transform.Find("Help_Bike_Main/Help_Bike_Center/Help_BikeCadre_Holder/Help_BikeCadre_Anim/Help_Wheel_AR/BikeWipe_WheelAR");
		colliderAV = roueAv.collider;
		colliderAR = roueAr.collider;
		
		StuntsOnModel model_allow = null;
		var bv = istutorial ? EBikeAppearance.wipe3 : Game.Instance.BikeVisual;
		// The last entry matching the model wins. The tutorial forces wipe3 and skips the account
		// markers.
		foreach(var e in Game.Instance.m_AllowedStunts) {
			if (e.Model == bv)
				model_allow = e;
		}
		
		air_stunts = new List<string>(5);
		if (istutorial) {
			if (model_allow.Stunt360)
				air_stunts.Add("360");
			if (model_allow.StuntLookBack)
				air_stunts.Add("LookBack");
			if (model_allow.StuntSuperMan)
				air_stunts.Add("Superman");
			if (model_allow.StuntTailWhip)
				air_stunts.Add("TailWhip");
			if (model_allow.StuntTurnDown)
				air_stunts.Add("TurnDown");
		} else {
			Stockage.Account account = Game.Instance.m_account;
			if (model_allow.Stunt360 && account.test_marker("360"))
				air_stunts.Add("360");
			if (model_allow.StuntLookBack && account.test_marker("look back"))
				air_stunts.Add("LookBack");
			if (model_allow.StuntSuperMan && account.test_marker("superman"))
				air_stunts.Add("Superman");
			if (model_allow.StuntTailWhip && account.test_marker("tailwhip"))
				air_stunts.Add("TailWhip");
			if (model_allow.StuntTurnDown && account.test_marker("turn down"))
				air_stunts.Add("TurnDown");
		}
		foreach(string stunt in air_stunts)
			animation[stunt].speed = 1.5f;
		
		hud = GameObject.Find("HudMenu").GetComponent<HudTest>();
		anim_controller = GetComponent<AnimControl2>();
		
		stm = new BikeStateMachine(this);


		hud.m_bike = this;
		if (Game.Instance.m_account.test_marker("coins booster"))
			coin_factor = 2;
		GetComponent<PlaneTrigger>().m_MagnetActive = Game.Instance.m_account.test_marker("coins magnet");
		
		f_jump = false;
		f_shake = false;
		f_roll_left = false;
		f_roll_right = false;
		f_prev_track = false;
		f_next_track = false;
		twist = 0f;
		target_speed = 30f;
		
		idtrack = 1;
		position_measure = 0;
	}
	#endregion

	internal List<string> air_stunts = new List<string>();		// stunts allowed to a given character
	internal uint coin_factor = 1;
	internal float target_speed = 30f;							// speed-up target speed in km/h

	#region logique uptate
	void Update() {
		if (stm == null)
			return;
		
		// Inputs are OR-ed so a press seen in any Update survives until the next FixedUpdate
		// clears it, even when several frames pass between physics steps.
		f_jump = f_jump || hud.f_jump;
		f_shake = f_shake || hud.f_shake;
		f_next_track = f_next_track || hud.f_left;
		f_prev_track = f_prev_track || hud.f_right;
		twist = hud.twist;
		f_roll_left = twist < -0.9f;
		f_roll_right = twist > 0.9f;

		int distance_mem = distance_atteinte;
		// Distance is the truncated x. The HUD text is rebuilt only when it changes.
		distance_atteinte = (int) m_transform.position.x;
		if (distance_mem != distance_atteinte)
			hud.gui_distance.m_text = string.Format("{0:#,0}", distance_atteinte);
		if (old_grabbed_coins != grabbed_coins)
			hud.gui_score.m_text = string.Format("{0:#,0}", grabbed_coins);
		old_grabbed_coins = grabbed_coins;
		
		trail_update();
		bubble_update();
		update_fps();
	}

	void update_fps() {
		if (fps_max == 0)		
			fps_max = Screen.currentResolution.refreshRate;
		int frame = Mathf.FloorToInt(Time.realtimeSinceStartup * fps_max);	// en trames de l'ecran
		int delta = frame - fps_lastframe;
		fps_lastframe = frame;
		if (delta <= 0)
			return;
		if (enabled && Game.Instance.Pause == false) {
			if (delta > 2) {
				// fps_lastframe counts screen refresh periods. A frame spanning more than two of
				// them adds 34 and each good frame removes 1, so three slow frames in close
				// succession reach the clamp of 100. For example, at 60 Hz a 50 ms frame gives a
				// delta of 3.
				fps_integrator = Mathf.Clamp(fps_integrator + 34, 0, 100);
				Debug.LogWarning("TOO SLOW ....");
			}
			else {
				fps_integrator = Mathf.Clamp(fps_integrator - 1, 0, 100);
			}
			// Each trigger lowers the quality level, raises the atlas bias by one and restarts the
			// count.
			if (fps_integrator == 100) {	// low fps detected
				fps_integrator = 0;
				QualitySettings.DecreaseLevel();
				++bias;
				atlas_bias(bias);
				Debug.LogWarning("Bias is " + bias);
			}
		}			
	}

	void atlas_bias(float bias) {
		GameObject.Find("Atlas Ground").GetComponent<AtlasOptim>().Bias = bias;
	}
	#endregion

	#region logique fixed update
	void FixedUpdate () {
		if (stm == null) {
			Debug.LogWarning(gameObject.name + ": FixedUpdate a ??t?? appel?? trop t??t...");
			return;
		}
		
		// This must run before stm.update so the state machine sees the forced target_speed and
		// cleared track flags in the same step. Input flags are cleared only after the state
		// machine has consumed them.
		handle_special_modes();
		stm.update();
		
		f_jump = false;
		f_shake = false;
		f_roll_left = false;
		f_roll_right = false;
		f_prev_track = false;
		f_next_track = false;
		
		// sous le sol : recommencer
		if (m_transform.position.y < -2) {
			stm.go("revival");
		}
		
		// event position met a jour Achievement and missions
		var x = Mathf.FloorToInt(m_transform.position.x);
		// Only forward progress past the best whole-metre x is reported. Moving back reports
		// nothing until that point is passed again.
		if (x > position_measure) {
			int delta = x - position_measure;
			position_measure = x;
			Game.Instance.cb_achievement_advance_some_meters(delta);
			Game.Instance.cb_mission_move(delta);
		}
		
		// rotation roue av et ar
		var delta2 = m_body.velocity.x * 212f * Time.fixedDeltaTime;
		Vector3 vec = roueAv.localEulerAngles;
		// Spin is proportional to forward speed, and the angle is kept in [0, 45).
		vec.x = Mathf.Repeat(vec.x + delta2, 45f);
		roueAv.localEulerAngles = vec;
		vec = roueAr.localEulerAngles;
		vec.x = Mathf.Repeat(vec.x + delta2, 45f);
		roueAr.localEulerAngles = vec;
	}
	#endregion
	
		
	#region init_physique
	void init_anims() {
		foreach (AnimationState anim in animation) {
			// Removing the wheel rotation curves from every clip keeps animations from overwriting
			// the rotation that FixedUpdate writes to the wheels.
			anim.clip.SetCurve("Help_Bike_Main/Help_Bike_Center/Help_BikeGuidon_Holder/Help_BikeGuidon_Anim/Help_Wheel_AV/BikeWipe_WheelAV", typeof(Transform), "m_LocalRotation", null);
			anim.clip.SetCurve("Help_Bike_Main/Help_Bike_Center/Help_BikeCadre_Holder/Help_BikeCadre_Anim/Help_Wheel_AR/BikeWipe_WheelAR", typeof(Transform), "m_LocalRotation", null);
		}
	}
	
	#endregion
	#region collisions
	void OnCollisionEnter(Collision collision) {
	}
	
	void OnCollisionStay(Collision collision) {
		eval_coll(collision);
	}
	
	/// <summary>
	/// This clears every contact flag whichever collider left. The next OnCollisionStay sets them
	/// again.
	/// </summary>
	void OnCollisionExit(Collision collision) {
		f_contact_av = false;
		f_contact_ar = false;
		f_tremplin = false;
		f_wheel_collision = false;
		f_body_collision = false;
	}
	
	bool eval_wheel_rolling(Collider other) {
		if (other.tag == "ground")
			return true;
		else if (other.tag == "tremplin") {
			f_tremplin = true;
			return true;
		}
		else {
			f_wheel_collision = true;
			return false;
		}
	}	
			
	void eval_coll(Collision collision) {
		f_contact_av = false;
		f_contact_ar = false;
		f_tremplin = false;
		f_wheel_collision = false;
		f_body_collision = false;
		ContactPoint[] contacts = collision.contacts;
		if (contacts != null) {
			int length = contacts.Length;
			for (int i = 0; i < length; i++) {
				ContactPoint cp = contacts[i];		
				if (cp.thisCollider == colliderAV)
					f_contact_av = eval_wheel_rolling(cp.otherCollider);
				else if (cp.otherCollider == colliderAV)
					f_contact_av = eval_wheel_rolling(cp.thisCollider);
				else if (cp.thisCollider == colliderAR) 
					f_contact_ar = eval_wheel_rolling(cp.otherCollider);
				else if (cp.otherCollider == colliderAR)
					f_contact_ar = eval_wheel_rolling(cp.thisCollider);
				else 
					f_body_collision = true;
			}
		}
		// Any body contact, or a wheel touching something not tagged ground or tremplin, sends the
		// bike to falling unless it is already there. Later contacts on the same wheel overwrite
		// earlier flags.
		if (f_body_collision || f_wheel_collision)
			if (stm.CurrentStateName != "falling") {
				stm.go("falling");
			}
	}
	#endregion	

	#region evt pickup coins
	void OnTriggerEnter(Collider other) {
		switch (other.tag) {
			case "coin":
				grabbed_coins += coin_factor * other.GetComponentInChildren<GP_coin>().m_CoinValue;
				// Deactivating the coin keeps it from being counted again.
				other.gameObject.SetActive(false);
				break;
		}
	}
	#endregion
	
	#region callbacks for falling_state
	
	// allow to re-estimate euler angle
	public void reset_euler() {
		f_mem = false;
		mem_euler = Vector3.zero;
	}
	
	Vector3 Euler {
		get {
			Vector3 euler = m_body.rotation.eulerAngles;
			// This unwraps the Euler triple so each axis stays within 90° of the previous read.
			// (x,y,z) and (180-x, y+180, z+180) describe the same rotation, and the swap is tried
			// only when z jumped. The first read after reset_euler takes the raw angles.
			if (f_mem)
				for(;;) {
					float deltaX = Mathf.DeltaAngle(mem_euler.x, euler.x);
					float deltaY = Mathf.DeltaAngle(mem_euler.y, euler.y);
					float deltaZ = Mathf.DeltaAngle(mem_euler.z, euler.z);
					if (Mathf.Abs(deltaX) <= 90f && Mathf.Abs(deltaY) <= 90f && Mathf.Abs(deltaZ) <= 90f)
						break;
					if (Mathf.Abs(deltaZ) > 90f) {
						if (euler.x > 0f) euler.x = 180f - euler.x;
						else euler.x = -180f + euler.x;
						euler.y = Mathf.Repeat(euler.y + 180f, 360f);
						euler.z = Mathf.Repeat(euler.z + 180f, 360f);
					}
					else break;
				}
			
			f_mem = true;
			mem_euler = euler;
			return euler;
		}
	}
	
	/// correcteur de position angulaire pour un rendering image par image
	/// correction operant dans l'instance, ainsi que dans le stack
	/// la fonction renvoie vrai dès que l'écart est éloigné de > écart à la consigne
	public bool correction(ConfigCorrection config) {
		float dt = Time.fixedDeltaTime;
		Vector3 euler = Euler;
		Vector3 newEuler = euler;
		
		bool ret = false;
		if (config.f_cap && dt != 0f) {
			// Heading targets are offset by 90°. At speedrot 90 and a 0.02 s step, the heading
			// moves at most 1.8° per step, and the method reports true while it is still more than
			// 10° away.
			float consigne = config.cap_consigne + 90f;
			newEuler.y = Mathf.MoveTowardsAngle(euler.y, consigne, dt * speedrot);
			if (Mathf.Abs(Mathf.DeltaAngle(newEuler.y, consigne)) > slowdownmargin)
				ret = true;
		}
		
		if (config.f_tangage)
			newEuler.x = 0f;
			
		if (config.f_roulis) {
			float Y_capere = newEuler.y - 90f;
			// With inclinaisonbike at 0, roll is always forced to 0.
			newEuler.z = inclinaisonbike * Mathf.Cos(Y_capere * Mathf.Deg2Rad);
		}

		m_body.MoveRotation(Quaternion.Euler(newEuler));
		return ret;
	}

	public bool correction_new(ConfigCorrection config) {
		Vector3 newEuler = m_body.rotation.eulerAngles;
		bool ret = false;
		if (config.f_cap) {
			Quaternion wished;
			if (corr_cap(config.cap_consigne, m_body.rotation, out wished))
				ret = true;
			newEuler = wished.eulerAngles;
		}
		if (config.f_tangage)
			newEuler.x = 0f;
		if (config.f_roulis) {
			float Y_capere = newEuler.y - 90f;
			newEuler.z = inclinaisonbike * Mathf.Cos(Y_capere * Mathf.Deg2Rad);
		}
		m_body.MoveRotation(Quaternion.Euler(newEuler));
		return ret;
	}

	public struct ConfigCorrection {
		public bool f_roulis;
		public bool f_tangage;
		public bool f_cap;
		public float cap_consigne;
		/// <summary>
		/// This turns on roll and heading correction, with a heading target of 0.
		/// </summary>
		public ConfigCorrection(bool tangage) {
			f_roulis = true;
			f_tangage = tangage;
			f_cap = true;
			cap_consigne = 0f;
		}
		public ConfigCorrection(bool roulis, bool tangage, bool lacet, float cap) {
			f_roulis = roulis;
			f_tangage = tangage;
			f_cap = lacet;
			cap_consigne = cap;
		}
	}
	#endregion

	// corrige le "in place" un cap -- output dans result, rend true si l'écart à la cible est > slowdownmargin
	bool corr_cap (float cap, Quaternion rot, out Quaternion result) {
		Quaternion rot0 = m_body.rotation;
		// This is the yaw of a rotation about the up axis alone: q=(0, sin(a/2), 0, cos(a/2)), so
		// 2·atan2(y,w)=a.
		float cap0 = 2f * Mathf.Rad2Deg * Mathf.Atan2(rot0.y, rot0.w);
		float consigne = cap + 90f;
		float newcap = Mathf.MoveTowardsAngle(cap0, consigne, Time.fixedDeltaTime * speedrot);
		// Applying only the yaw difference about world up keeps the pitch and roll of rot.
		result = Quaternion.AngleAxis(newcap - cap0, Vector3.up) * rot;
		return Mathf.Abs(Mathf.DeltaAngle(newcap, consigne)) > slowdownmargin; 
	}
	
	#region timer
	void timeout() {
		if (OnTimeOut != null)
			OnTimeOut();
	}
	public void Timer(float seconds) {
		// Invoke works by method name, so renaming timeout silently breaks Timer, IsTimerPending
		// and CancelTimer.
		Invoke("timeout", seconds);
	}
	public bool IsTimerPending() {
		return IsInvoking("timeout");
	}
	public void CancelTimer() {
		CancelInvoke("timeout");
	}
	#endregion

	#region powerup
	void set_limit(float distance) {
		// The limit is a world x position, measured from where the mode starts.
		m_fxPositionLimite = m_transform.position.x + distance;
	}

	void enter_special_mode() {
		switch (m_run_mode) {
		case RunningMode.bigteleport:
			set_limit(m_BigTeleportDistance);
			ThroughCollisions = true;
			ThroughTrampoline = true;
			Flammes = true;
			break;
		case RunningMode.teleport:
			set_limit(m_TeleportDistance);
			ThroughCollisions = true;
			ThroughTrampoline = true;
			Flammes = true;
			break;
		case RunningMode.invincible:
			set_limit(m_InvincibleDistance);
			ThroughCollisions = true;
			ThroughTrampoline = false;
			Flammes = false;
			Invincible = true;
			break;
		case RunningMode.boost:
			set_limit(m_BoostDistance);
			ThroughCollisions = true;
			ThroughTrampoline = true;
			Invincible = true;
			Flammes = true;
			break;
		case RunningMode.normal:
			ThroughCollisions = false;
			ThroughTrampoline = false;
			Flammes = false;
			Invincible = false;
			break;
		case RunningMode.revival:
			set_limit(m_RevivalDistance);
			ThroughCollisions = true;
			ThroughTrampoline = false;
			Flammes = false;
			Invincible = true;
			break;
		}
	}
		
	void exit_special_mode() {
		ThroughCollisions = false;
		ThroughTrampoline = false;
		Flammes = false;
		Invincible = false;
		m_run_mode = RunningMode.normal;
	}

	public enum RunningMode { 
		normal,
		teleport,
		bigteleport,
		invincible,
		boost,
		revival
	}
	
	void handle_special_modes () {
		if (m_run_mode == RunningMode.normal)
			return;
		float cap = m_transform.position.x;
		// remaining turns true within dist_ralentissement of the limit. With a limit at x=1750,
		// braking starts once x passes 1700 and the mode ends once x passes 1750.
		bool remaining = cap + dist_ralentissement > m_fxPositionLimite;
		bool exit_state = cap > m_fxPositionLimite;
		if (!remaining) {	// ---> speed up
			switch (m_run_mode) {
			case RunningMode.teleport:
			case RunningMode.bigteleport:
				target_speed = m_TeleportSpeed;
				// Track-change requests are dropped during the teleport speed-up. This runs before
				// stm.update, which reads them.
				f_next_track = false;
				f_prev_track = false;
				break;
			case RunningMode.boost:
				target_speed = m_BoostSpeed;
				break;
			case RunningMode.invincible:
				break;
			}
		}
		else {				// ---> slow down
			switch (m_run_mode) {
			case RunningMode.teleport:
			case RunningMode.bigteleport:
			case RunningMode.boost:
				// Velocity is in m/s, and times 3.6 gives km/h. b scales linearly over
				// slowdownmargin: with a target of 75 and V at 80, b is 0.5, giving a braking
				// acceleration of 100 m/s². At or below the target, b is 0.
				float V = m_body.velocity.x * 3.6f;
				float consigne = target_speed;
				float b = Mathf.Clamp01((V - consigne) / slowdownmargin);
				m_body.AddForce(-b * brakeacc, 0f, 0f, ForceMode.Acceleration);
				break;
			}
		}
		if (exit_state)
			exit_special_mode();
	}
	
	// trouve un transform par son nom (recherche profondeur abordée par root)
	static Transform find(Transform root, string name) {
		if (root.name == name)
			return root;
		foreach (Transform t in root) {
			Transform ret = find(t, name);
			if (ret != null)
				return ret;
		}
		return null;
	}
	
	// initialise les composant associés à l'effet bubble invincible
	void bubble_init() {
		bubble_active = false;
		bubble_object = GameObject.Find("FX invincible");
		// bubble_update retries this every frame while the object is absent.
		if (bubble_object == null)			// pas en lecture gameplay
			return;
		bubble_node = bubble_object.transform;
		bubble_mesh = bubble_object.GetComponentInChildren<MeshRenderer>();
		bubble_mesh.enabled = false;
		bubble_refnode = find(m_transform, "Help_Bike_Center");
	}
	
	// met a jour la position de la bulle sur le velo
	void bubble_update() {
		if (bubble_object == null)
			bubble_init();
		if (bubble_active)
			bubble_node.position = bubble_refnode.position;
	}

	// etat visibilité de l'effet invincible: bulle transparente autour du vélo
	public bool Invincible {
		get { return bubble_active; } 
		set {
			if (bubble_object == null)
				bubble_init();
			if (value != bubble_active) {
				bubble_active = value;		// memorise etat
				bubble_mesh.enabled = value;
			}
		}
	}
	
	// etat visibilite de la trainee
	public bool TrailVisible {
		get {
			trail_init();
			return trail_sprite.renderer.enabled; 
		} 
		set {
			trail_init();
			trail_sprite.renderer.enabled = value;
		}
	}	
	
	void trail_init() {
		if (trail_object != null)
			return;
		trail_object = GameObject.Find("FX trail");
		trail_transform = trail_object.transform;	
		trail_library = trail_object.GetComponent<SpriteLibrary>();
		trail_sprite = trail_object.GetComponentInChildren<Sprite>();
	}
	
	// met a jour la position / orientation du sprite de trainee
	void trail_update() {
		if (trail_object == null)
			trail_init();
		if (trail_follows) {
			Vector3 position = m_transform.position;
			position.y = 0.01f;
			trail_transform.position = position;
			// Only yaw is applied, with the same 90° offset used for headings.
			float eulery = Mathf.Repeat(m_transform.eulerAngles.y - 90f, 360f);
			trail_transform.rotation = Quaternion.Euler(0f, eulery, 0f);
			// trail_alpha_mem starts at -1000 so the first pass always writes the colour. After
			// that, the material is touched only when the alpha changes.
			if (trail_alpha != trail_alpha_mem) {
				Color color = trail_sprite.m_MatRef.color;
				color.a = trail_alpha;
				trail_sprite.m_MatRef.color = color;
				trail_alpha_mem = trail_alpha;
			}
		}
	}

	// trainee : flammes ou poussiere
	public bool Flammes {
		get { return f_flamme; } 	// etat logique
		set {
			if (trail_object == null)
				trail_init();
			else if (value == f_flamme)
				return;		// déjà OK
			
			f_flamme = value;
			trail_sprite.SpriteSheet = trail_library.GetSpriteSheet(f_flamme? "Flammes": "Dust");
		}
	}
	#endregion
}
