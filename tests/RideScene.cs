using System;
using UnityEngine;

// The ride part of the one main level, built in code as its scene holds it: the bike and all that its scripts look up.
class Ride
{
	public Game game;
	public BikeMove bike;
	public Rigidbody body;
	public HudTest hud;
	public UIRootItem page, home;
	public GameplayPatterns patterns;
	public TutorialTriggerManager tutorial;
	public Collider wall, frame;

	/// <summary>
	/// The clips the bike's scripts play by name. Only the two speed clips loop.
	/// </summary>
	static readonly string[] Clips = { "SpeedMin", "SpeedMax", "BunnyUp", "BarSpin", "FrontFlip", "BackFlip", "Manual", "NoseManual",
		"FallManual", "360", "LookBack", "Superman", "TailWhip", "TurnDown" };

	// markers: what the player owns before the level loads (shop products)
	public static Ride Build(params string[] markers)
	{
		var r = new Ride();
		Scene.New();
		// (0, 0, -1) is the device held level. Tilt uses the same axes.
		Input.SetAcceleration(new Vector3(0, 0, -1));		// the device held level, not shaken
		Input.SetKey(KeyCode.Space, false);
		r.game = Scene.Game();
		Scene.Activate(r.game);
		// Null markers are skipped, so callers may pass an optional one.
		foreach (var m in markers) if (m != null) r.game.m_account.set_marker(m);
		var ground = Scene.Add<Ground>("Ground");
		ground.tag = "ground";
		// The scripts find the ground by its tag and its collider.
		ground.gameObject.AddComponent<Collider>();

		var cam = Scene.Add<CameraTracking>("Game Camera");
		cam.gameObject.AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 1, -10);
		var sprites = Scene.Add<SpriteManager>("Sprite Manager");
		var trail = Fx("FX trail", "Dust", "Flammes");
		var fxground = Fx("FX ground", "Jump");
		var bubble = Scene.Object("FX invincible");
		Scene.Object("bubble", bubble.transform).AddComponent<MeshRenderer>();
		var atlas = Scene.Add<AtlasOptim>("Atlas Ground", null, a => a.m_textures = new Texture2D[0]);

		// the bike: wheels, frame, rider (Bip001), the rider's head for the coin planes, the body that hits obstacles
		var go = Scene.Object("Bike");
		// Hit checks this layer against the wall's "obstacle" layer before reporting a collision.
		go.layer = LayerMask.NameToLayer("bike");
		r.body = go.AddComponent<Rigidbody>();
		r.body.mass = 50;
		var anim = go.AddComponent<Animation>();
		foreach (var c in Clips)
			anim.AddClip(new AnimationClip { name = c, length = 1f, wrapMode = c.StartsWith("Speed") ? WrapMode.Loop : WrapMode.Once }, c);
		var sounds = go.AddComponent<BikeSounds>();
		sounds.m_primary = go.AddComponent<AudioSource>();
		// Each UserSound field gets a clip named after the field, so a played clip tells which
		// field played it.
		foreach (var f in typeof(BikeSounds).GetFields())
			if (f.FieldType == typeof(UserSound)) f.SetValue(sounds, Sound(f.Name));
		sounds.m_publics = new[] { Sound("public") };
		r.bike = go.AddComponent<BikeMove>();
		// Three lanes, at z = -2, 0 and 2.
		r.bike.track_depths = new[] { -2f, 0f, 2f };
		go.AddComponent<AnimControl2>();
		go.AddComponent<PlaneTrigger>().m_MagnetForce = 20;
		// Path finds or creates each named child, so the hierarchy carries the names the scripts
		// look up.
		var center = Path(go.transform, "Help_Bike_Main/Help_Bike_Center");
		var av = Path(center, "Help_BikeGuidon_Holder/Help_BikeGuidon_Anim/Help_Wheel_AV/BikeWipe_WheelAV");
		var ar = Path(center, "Help_BikeCadre_Holder/Help_BikeCadre_Anim/Help_Wheel_AR/BikeWipe_WheelAR");
		var rider = Path(go.transform, "Help_Bike_Main/Bip001");
		Path(rider, "Bip001 Spine/Bip001 HeadNub").localPosition = new Vector3(0, 0.7f, 0);
		rider.localPosition = new Vector3(0, 1f, 0);
		// Wheel holders 0.55 m ahead and behind the centre, 0.35 m up.
		av.parent.localPosition = new Vector3(0, 0.35f, 0.55f);
		ar.parent.localPosition = new Vector3(0, 0.35f, -0.55f);
		go.transform.rotation = Quaternion.Euler(0, 90, 0);		// facing +x, the track's way
		ground.m_front = av.gameObject.AddComponent<Collider>();
		ground.m_rear = ar.gameObject.AddComponent<Collider>();
		r.frame = rider.Find("Bip001 Spine").gameObject.AddComponent<Collider>();
		ground.m_bike = r.bike;
		cam.target = go.transform;
		r.bike.m_FallingBike = Falling("Falling Bike", "Help_Bike_Main");
		r.bike.m_FallingGuy = Falling("Falling Guy", "Bip001 Spine");
		var wall = Scene.Object("Wall");
		wall.layer = LayerMask.NameToLayer("obstacle");
		r.wall = wall.AddComponent<Collider>();

		// the HUD, the start panel (missions) and the dialog box
		r.page = Scene.Page("HudMenu");
		r.hud = r.page.gameObject.AddComponent<HudTest>();
		foreach (var f in typeof(HudTest).GetFields())
			if (f.FieldType == typeof(UserSound)) f.SetValue(r.hud, Sound(f.Name));
		// Only FrontFlip has a display entry. Other stunts have none.
		r.hud.m_StuntDisplay = new[] { new StuntDisplay { m_keyName = "FrontFlip", m_displayName = "FRONT FLIP", m_color = Color.white } };
		r.Button("click_left", 0, 240, 150, 150);
		r.Button("click_right", 0, 420, 150, 150);
		r.Button("click_jump", 810, 420, 150, 150);
		r.Button("pause", 880, 100, 60, 60);
		r.Button("tutorial skip", 700, 100, 150, 60);
		string[] powers = { "teleport", "big teleport", "boost", "invincible" };
		for (int i = 0; i < 4; ++i)
			Scene.Item<UIText>(powers[i] + " count", r.Button(powers[i], 200 + 120 * i, 540, 80, 80), 0, 0, clickable: false);
		foreach (var t in new[] { "twist", "distance_value", "score_value", "good stunt" })
			Scene.Item<UIText>(t, r.page, 300, 10, clickable: false).enabled = t != "good stunt";
		foreach (var i in new[] { "here up", "here dn", "here jump", "help rotate", "help shake", "tutorial up", "tutorial dn", "tutorial rotate",
				"tutorial shake", "tutorial jump", "tutorial label" })
			Scene.Item<UIImage>(i, r.page, 300, 300, clickable: false);
		var pause = Scene.Item<UIArea>("CadrePause", r.page, 200, 100, 480, 400, false);
		pause.gameObject.AddComponent<MenuPause>();
		for (int i = 1; i <= 3; ++i) {
			Scene.Item<UIText>("Def mission" + i + " - line 1", pause, 0, 40 * i, clickable: false);
			Scene.Item<UIText>("Def mission" + i + " - line 2", pause, 0, 40 * i + 20, clickable: false);
			Scene.Item<UIText>("mission ratio " + i, pause, 300, 40 * i, clickable: false);
			Scene.Item<UIImage>("Checked " + i + " pause", pause, 400, 40 * i, 20, 20, false);
		}
		Scene.Item<UIImage>("pause close", pause, 420, 0, 60, 40);
		var box = Scene.MessageBox();
		r.home = Scene.Page("HOME");

		// the track's gameplay blocks: difficulty 0 from the start, 1 after 60 m; a coin 6 m into each block
		r.patterns = Scene.Add<GameplayPatterns>("GameplayPatterns", null, p => p.m_Difficulties = new[] {
			new GameplayKey { m_Distance = 0, m_VitesseCible = 30, m_Partition = "0", m_ZikLevel = 0.5f },
			new GameplayKey { m_Distance = 60, m_VitesseCible = 40, m_Partition = "1", m_ZikLevel = 1f } });
		for (int i = 0; i < 12; ++i) {
			// Integer division: blocks 0 to 5 get difficulty 0, blocks 6 to 11 get difficulty 1.
			var block = Scene.Add<GameplayBlock>("block " + i, r.patterns, b => b.m_Difficulty = i / 6);
			var spot = Scene.Object("coin spot", block);
			// The coin sits 6 m into its block and 0.9 m up.
			spot.transform.localPosition = new Vector3(6, 0.9f, 0);
			var coin = Scene.Add<GP_coin>("coin", spot.transform, c => c.m_CoinValue = 1);
			coin.tag = "coin";
			coin.gameObject.AddComponent<MeshRenderer>();
		}

		// the tutorial: a jump asked between 20 and 40 m, the end at 80 m
		r.tutorial = Scene.Add<TutorialTriggerManager>("Tutorial", null, t => t.m_speeds = new[] { 25f, 35f });
		Trigger(r.tutorial, TutorialTrigger.Trigger.jump, 20, 40);
		Trigger(r.tutorial, TutorialTrigger.Trigger.faster, 50, 51);
		Trigger(r.tutorial, TutorialTrigger.Trigger.finish, 80, 81);

		// Everything is activated together, after it is all built, so no script starts before the
		// objects it looks up exist.
		Scene.Activate(ground, cam, sprites, trail, fxground, bubble.transform, atlas, go.transform, wall.transform, r.page, box, r.home, r.patterns, r.tutorial);
		r.game.GameMode = EGameMode.menu;		// as MenuHome does at the level's start
		Scene.Frames(2);
		return r;
	}

	static Component Fx(string name, params string[] sheets)
	{
		// Each sheet gets its own 4x4 texture.
		var lib = Scene.Add<SpriteLibrary>(name, null, l => l.m_SpriteSheets = Array.ConvertAll(sheets, s => new SimpleSprite.SpriteSheet(s, new Texture2D(4, 4))));
		var sprite = Scene.Object("sprite", lib);
		sprite.AddComponent<MeshFilter>();
		sprite.AddComponent<MeshRenderer>();
		sprite.AddComponent<Sprite>();
		return lib;
	}

	static Transform Path(Transform root, string path)
	{
		foreach (var name in path.Split('/'))
			root = root.Find(name) ?? Scene.Object(name, root).transform;
		return root;
	}

	static Transform Falling(string name, string child)
	{
		// The falling copy has its own body and the child name the scripts expect under it.
		var t = Scene.Add<BodyReporter>(name).transform;
		t.gameObject.AddComponent<Rigidbody>();
		Scene.Object(child, t);
		return t;
	}

	static UserSound Sound(string name) { return new UserSound { clip = new AudioClip { name = name }, volume = 1 }; }

	UIImage Button(string name, float x, float y, float w, float h) { return Scene.Item<UIImage>(name, page, x, y, w, h); }

	static void Trigger(TutorialTriggerManager root, TutorialTrigger.Trigger what, float from, float to)
	{
		var t = Scene.Add<TutorialTrigger>(what.ToString(), root, tt => tt.m_what = what);
		// The mesh's bounds span from..to along x, z = -3 to 3 (across all three lanes), and y = 0
		// to 2.
		t.gameObject.AddComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(from, 0, -3), new Vector3(to, 2, 3) };
		t.gameObject.AddComponent<MeshRenderer>();
	}

	public T Item<T>(string name) where T : Component { return UI.SubItem<T>(page, name); }
	// what the scripts logged as errors or threw (the engine stand-in logs the exceptions of message methods)
	public string Errors { get { return string.Join("\n", Array.FindAll(Scene.Log.ToString().Split('\n'), l => l.StartsWith("Error") || l.StartsWith("Exception"))); } }
	public string State { get { return bike.stm.CurrentStateName; } }
	/// <summary>
	/// m/s to km/h: 10 m/s gives 36.
	/// </summary>
	public float Speed { get { return body.velocity.x * 3.6f; } }

	// Starts the ride or the tutorial as MenuHome's play button does, then closes the ride's start panel
	public void Start(EGameMode mode)
	{
		game.GameMode = mode;
		Scene.Frames(1);
		// Only a ride opens the start panel. The tutorial does not.
		if (mode == EGameMode.game) Click("pause close");
	}

	// A click on an item of the HUD, or on a button of the dialog box; then frames enough for the page and a fixed step of the bike
	// (at half speed too) to handle it
	public void Click(string item) { Scene.Click(Item<UIBaseItem>(item) ?? UI.SubItem<UIBaseItem>(UIDialog.Instance, item)); Scene.Frames(3); }
	public string[] Message { get { return Array.ConvertAll(UI.SubItem<UIArea>(UIDialog.Instance, "message area").GetComponentsInChildren<UIText>(), t => t.m_text); } }

	// The device's tilt (degrees to the right) for a few frames, and a shake (the space key, as in the editor)
	public void Tilt(float degrees)
	{
		// 30 degrees gives (0.5, 0, -0.866). The level value is restored after five frames.
		Input.SetAcceleration(new Vector3(Mathf.Sin(degrees * Mathf.Deg2Rad), 0, -Mathf.Cos(degrees * Mathf.Deg2Rad)));
		Scene.Frames(5);
		Input.SetAcceleration(new Vector3(0, 0, -1));
	}
	public void Shake() { Input.SetKey(KeyCode.Space, true); Scene.Frames(1); Input.SetKey(KeyCode.Space, false); Scene.Frames(3); }

	// Runs frames until the condition holds (at most max frames); true if it held.
	public bool Until(Func<bool> condition, int max = 3000)
	{
		for (int i = 0; i < max && !condition(); ++i) Engine.RunFrame();
		// Checks again, so the result holds even when the last allowed frame met the condition.
		return condition();
	}

	// Throws the bike up, as a ramp does
	public void Ramp(float vy) { body.velocity += Vector3.up * vy; }

	// The bike's frame hits an obstacle, unless the layers ignore each other
	public void Hit()
	{
		if (!Physics.GetIgnoreLayerCollision(bike.gameObject.layer, wall.gameObject.layer))
			bike.SendMessage("OnCollisionStay", new Collision { contacts = new[] { new ContactPoint { thisCollider = frame, otherCollider = wall } } });
	}
}

// The physics engine's part for the ride: a flat ground at y = 0 that holds the bike level and reports both wheels' contact.
class Ground : MonoBehaviour
{
	public BikeMove m_bike;
	public Collider m_front, m_rear;
	bool m_touching;

	void FixedUpdate()
	{
		// An inactive bike loses contact, so its next landing is reported as new.
		if (!m_bike.gameObject.activeInHierarchy) { m_touching = false; return; }
		Rigidbody body = m_bike.rigidbody;
		Collider ground = GetComponent<Collider>();
		// A 0.001 tolerance catches a bike resting exactly on the ground.
		bool touch = body.position.y <= 0.001f;
		if (touch) {
			Vector3 p = body.position, v = body.velocity;
			body.position = new Vector3(p.x, 0f, p.z);
			// Downward speed is cancelled. Upward speed, from a ramp, is kept.
			body.velocity = new Vector3(v.x, Mathf.Max(0f, v.y), v.z);
			// Only the heading is kept: the bike is set level on the ground.
			body.rotation = Quaternion.Euler(0f, body.rotation.eulerAngles.y, 0f);
			// Only spin about the vertical axis survives a contact.
			body.angularVelocity = Vector3.Scale(body.angularVelocity, Vector3.up);
			m_bike.SendMessage("OnCollisionStay", new Collision { contacts = new[] {
				new ContactPoint { thisCollider = m_front, otherCollider = ground }, new ContactPoint { thisCollider = m_rear, otherCollider = ground } } });
		}
		else if (m_touching)
			m_bike.SendMessage("OnCollisionExit", new Collision { contacts = new ContactPoint[0] });
		m_touching = touch;
	}
}
