/*
 * Builds one level scene entirely in code, giving each script the objects and field values that a
 * scene file would hold. Obj, Child, Clip, Clips and Box are small factories that the builders
 * below use; Managers, Music, GameManagerAndUI, Player, Setup, Key, Block and Debris each create
 * one part of the scene. Build calls them in a fixed order: managers and UI first, then the
 * ground, LevelSetup, the player, a key and a block. Add registers Build with SceneManager under
 * build index 2 and the name Level_1-1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: one level scene, wired as the scene file would wire it (public fields, tags
/// and layers), added at build index 2, the first level.
/// </summary>
public static class LevelScene
{
	/// <summary>
	/// Program loads the scene through this index after Add has registered it.
	/// </summary>
	public const int Index = 2;
	/// <summary>
	/// Layer 0 is Unity's default layer, so Box puts ground there unless told otherwise; Player
	/// uses PlayerLayer and Block uses BlockLayer.
	/// </summary>
	public const int GroundLayer = 0, PlayerLayer = 8, BlockLayer = 13;

	/// <summary>
	/// The object is parented before its position is set, so with a parent x and y are local
	/// offsets, and without one they are world coordinates; z is always 0.
	/// </summary>
	public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent, false);
		g.transform.localPosition = new Vector3(x, y, 0f);
		return g;
	}

	/// <summary>
	/// Returns the new component, not the object; callers reach the object through its gameObject
	/// or transform.
	/// </summary>
	public static T Child<T>(string name, Transform parent, float x = 0f, float y = 0f) where T : Component
	{
		return Obj(name, parent, x, y).AddComponent<T>();
	}

	public static AudioClip Clip(string name, float seconds = 1f)
	{
		// The rate is 1000 samples a second, so the sample count is seconds × 1000: 0.5 s gives
		// 500 samples and 120 s gives 120000. The int cast drops anything below a millisecond, and
		// the clip's length works out to samples / 1000 seconds again.
		return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
	}

	public static AudioClip[] Clips(string name, int count, float seconds = 1f)
	{
		AudioClip[] clips = new AudioClip[count];
		// The index is appended to the name, so Clips("Track", 4) gives Track0 to Track3.
		for (int i = 0; i < count; i++) clips[i] = Clip(name + i, seconds);
		return clips;
	}

	/// <summary>
	/// The collider is centred on the root object at (x, y), so the box spans x ± width/2 and y ±
	/// height/2.
	/// </summary>
	public static BoxCollider2D Box(string name, float x, float y, float width, float height, int layer = GroundLayer, string tag = "Untagged")
	{
		GameObject g = Obj(name, null, x, y);
		g.layer = layer;
		g.tag = tag;
		BoxCollider2D c = g.AddComponent<BoxCollider2D>();
		c.size = new Vector2(width, height);
		return c;
	}

	/// <summary>The scene's managers: Main with the Localization table, MusicBox, SoundManager, the global game manager and the flare.</summary>
	public static void Managers()
	{
		Obj("Main").AddComponent<Main>();
		Music();
		GameObject sm = Obj("SoundManager");
		SoundManager sound = sm.AddComponent<SoundManager>();
		// SoundManager.PlaySound plays through this source and picks sounds[index], so with nine
		// clips only indices 0 to 8 are valid; a larger index throws IndexOutOfRangeException.
		sound.a = sm.AddComponent<AudioSource>();
		sound.sounds = Clips("Sound", 9, 0.5f);
		Obj("GlobalGameManager").AddComponent<GlobalGameManager>();
		SimpleFlare flare = Obj("SimpleFlare").AddComponent<SimpleFlare>();
		flare.t = flare.transform;
		flare.ps = flare.gameObject.AddComponent<ParticleSystem>();
	}

	/// <summary>The MusicBox with its source, low-pass filter and four tracks of two minutes.</summary>
	public static MusicBox Music()
	{
		MusicBox music = Obj("MusicBox").AddComponent<MusicBox>();
		music.a = music.gameObject.AddComponent<AudioSource>();
		music.gameObject.AddComponent<AudioLowPassFilter>();
		// Four clips of 120 s, which is 120000 samples each at the 1000 Hz rate Clip uses.
		music.music = Clips("Track", 4, 120f);
		return music;
	}

	/// <summary>
	/// Used twice, under the pause UI and under the results UI, so each screen has its own
	/// LevelTags with a background Image, an Index text and Target and Keys objects.
	/// </summary>
	static LevelTags Tags(string name, Transform parent)
	{
		LevelTags tags = Child<LevelTags>(name, parent);
		tags.imageBackground = tags.gameObject.AddComponent<Image>();
		tags.textIndex = Child<Text>("Index", tags.transform);
		tags.objTarget = Obj("Target", tags.transform);
		tags.objKeys = Obj("Keys", tags.transform);
		return tags;
	}

	/// <summary>Reset_GameManager with its pause, results, speedrun and touch UI, and the message line.</summary>
	public static Reset_GameManager GameManagerAndUI(params float[] targetTimes)
	{
		// The Canvas, Reset_GameManager and every UI object built below share this one root.
		GameObject root = Obj("GameManagerAndUI");
		root.AddComponent<Canvas>();
		Reset_GameManager gm = root.AddComponent<Reset_GameManager>();
		// Build passes a single value, 20, so the array has one entry.
		gm.targetTimeArray = targetTimes;
		gm.pauseAllowedOnLevels = new int[0];
		// One entry, for level index 0 with 5 seconds to beat.
		gm.btrs = new[] { new BTRAchievment { levelIndex = 0, timeToBeat = 5f } };
		gm.defaultUI = Obj("PauseUI", root.transform);
		gm.pausedLeveltags = Tags("PausedTags", gm.defaultUI.transform);
		gm.pausedTextLN = Child<Text>("PausedText", gm.defaultUI.transform);
		// Hidden only after its children exist; currentUI starts out as this hidden pause UI.
		gm.defaultUI.SetActive(false);
		gm.currentUI = gm.defaultUI;

		gm.resultsUI = Obj("ResultsUI", root.transform);
		Reset_ResultsUI results = gm.resultsUI.AddComponent<Reset_ResultsUI>();
		results.objs = new GameObject[4];
		// Four rows: row 0 holds both the Time and Best texts, row 1 Target, row 2 Keys and row 3
		// the speedrun label.
		for (int i = 0; i < 4; i++) results.objs[i] = Obj("Row" + i, gm.resultsUI.transform);
		results.timeGlow = Child<CanvasGroup>("TimeGlow", gm.resultsUI.transform);
		results.bestGlow = Child<CanvasGroup>("BestGlow", gm.resultsUI.transform);
		results.targetGlow = Child<CanvasGroup>("TargetGlow", gm.resultsUI.transform);
		results.keysGlow = Child<CanvasGroup>("KeysGlow", gm.resultsUI.transform);
		results.timeText = Child<Text>("Time", results.objs[0].transform);
		results.targetTimeText = Child<Text>("Target", results.objs[1].transform);
		results.bestText = Child<Text>("Best", results.objs[0].transform);
		results.keysText = Child<Text>("Keys", results.objs[2].transform);
		results.srLabelText = Child<Text>("SpeedrunLabel", results.objs[3].transform);
		results.tGlows = new RectTransform[0];
		// The same LevelTags instance goes to the results screen and to the game manager.
		results.tags = gm.resultsLevelTags = Tags("ResultsTags", gm.resultsUI.transform);
		gm.resultsTextLN = Child<Text>("ResultsText", gm.resultsUI.transform);
		gm.results = results;
		// Hidden at the start; Program reads activeInHierarchy afterwards to tell whether the
		// results were shown and returns 0 only then.
		gm.resultsUI.SetActive(false);

		gm.speedrunUI = Obj("SpeedrunUI", root.transform);
		gm.srIndexText = Child<Text>("Index", gm.speedrunUI.transform);
		gm.srTimeText = Child<Text>("Time", gm.speedrunUI.transform);
		gm.srbg = Child<Image>("Background", gm.speedrunUI.transform);
		// Both items are placed under the pause UI, not the speedrun UI; only the second starts
		// with active set to true.
		gm.srMenuItems = new[]
		{
			new MenuItemHandler { menuItem = Obj("SpeedrunItem", gm.defaultUI.transform), active = false },
			new MenuItemHandler { menuItem = Obj("RestartSpeedrunItem", gm.defaultUI.transform), active = true },
		};
		gm.mobileUI = Obj("MobileUI", root.transform);

		// The message line hangs off the root with its CanvasGroup and Text, and nothing here
		// keeps a reference to it.
		UIMessage message = Child<UIMessage>("Message", root.transform);
		message.cg = message.gameObject.AddComponent<CanvasGroup>();
		message.msgText = Child<Text>("Text", message.transform);
		return gm;
	}

	/// <summary>The player with its mesh, shot line, sparks and the camera rig that follows it.</summary>
	public static PlayerScript Player(float x, float y)
	{
		GameObject g = Obj("Player", null, x, y);
		g.tag = "Player";
		g.layer = PlayerLayer;
		PlayerScript p = g.AddComponent<PlayerScript>();
		p.t = g.transform;
		p.rb = g.AddComponent<Rigidbody2D>();
		// Physics2D applies no gravity to this body.
		p.rb.gravityScale = 0f;
		// The collider is 0.9 × 0.9 around the object's centre; at the start point y = 0.5 it
		// spans y 0.05 to 0.95, just above the floor top at y = 0.
		g.AddComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
		p.my_audio = g.AddComponent<AudioSource>();
		p.player_sounds = Clips("PlayerSound", 7, 0.3f);
		p.lr = g.AddComponent<LineRenderer>();
		p.lr.enabled = false;
		p.p = g.AddComponent<ParticleSystem>();
		p.trigger = Obj("Trigger", g.transform).transform;

		// Offset 0.5 down, so the mesh sits at the bottom of the 0.9 collider, on the floor line
		// when the player is at y = 0.5.
		MeshFilter mf = Child<MeshFilter>("Mesh", g.transform, 0f, -0.5f);
		mf.gameObject.AddComponent<MeshRenderer>();
		p.mesh = mf.transform;
		MeshAnimationScript anim = mf.gameObject.AddComponent<MeshAnimationScript>();
		anim.mf = mf;
		anim.rb = p.rb;
		anim.ps = p;
		anim.meshes = new[] { new Mesh { name = "Run0" }, new Mesh { name = "Run1" } };
		anim.idleMesh = new Mesh { name = "Idle" };
		anim.deadMesh = new Mesh { name = "Dead" };
		// The first of the five entries is the same Mesh instance as idleMesh.
		anim.meshes_ISFW = new[] { anim.idleMesh, new Mesh { name = "Slide" }, new Mesh { name = "Fall" }, new Mesh { name = "Wall" }, new Mesh { name = "Shoot" } };
		mf.sharedMesh = anim.idleMesh;
		p.mesh_anim = anim;

		p.psSparks = Child<ParticleSystem>("Sparks", g.transform);
		p.tSparks = p.psSparks.transform;
		p.ps = Child<ParticleSystem>("Dust", g.transform);
		p.ps_t = p.ps.transform;

		// The rig is a child of the player, so it moves with it.
		Transform rig = Obj("CameraRig", g.transform).transform;
		Camera cam = Child<Camera>("Camera", rig);
		cam.tag = "MainCamera";
		cam.orthographic = true;
		CameraScript cs = cam.gameObject.AddComponent<CameraScript>();
		cs.cam = cam;
		cs.t = cam.transform;
		cs.rt = rig;
		cs.ps = p;
		cs.pauseBlur = cam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Blur>();
		cs.back_cam = Child<Camera>("BackCamera", Obj("BackPivot", rig).transform);
		cs.back_cam_t = cs.back_cam.transform;
		// Fills every entry of the sColors array that CameraScript already holds; the red part of
		// far rises by 0.1 per index, so entry 2 gets (0.2, 0.2, 0.3).
		for (int i = 0; i < cs.sColors.Length; i++)
			cs.sColors[i] = new SectionColors { air = Color.cyan * 0.5f, far = new Color(0.1f * i, 0.2f, 0.3f, 1f), near = Color.blue, light = Color.white };
		return p;
	}

	/// <summary>
	/// Start and finish become vertical segments from y = -4 to 8 at z = 0.1, at startX and
	/// finishX; AddComponents is called only after every point has been set.
	/// </summary>
	public static LevelSetup Setup(Vector3 playerStart, float startX, float finishX, Vector2 limitA, Vector2 limitB)
	{
		LevelSetup setup = Obj("LevelSetup").AddComponent<LevelSetup>();
		setup.playerStartPoint = playerStart;
		setup.camLimit_a = limitA;
		setup.camLimit_b = limitB;
		setup.start_a = new Vector3(startX, -4f, 0.1f);
		setup.start_b = new Vector3(startX, 8f, 0.1f);
		setup.finish_a = new Vector3(finishX, -4f, 0.1f);
		setup.finish_b = new Vector3(finishX, 8f, 0.1f);
		setup.AddComponents();
		return setup;
	}

	public static KeyScript Key(float x, float y)
	{
		GameObject g = Obj("Key", null, x, y);
		g.tag = "Rhomb";
		KeyScript key = g.AddComponent<KeyScript>();
		key.t = g.transform;
		key.mesh = Obj("Mesh", g.transform).transform;
		key.c = g.AddComponent<CircleCollider2D>();
		// The circle collider is a trigger, so the player passes through the key instead of
		// colliding with it.
		key.c.isTrigger = true;
		key.ps = g.AddComponent<ParticleSystem>();
		return key;
	}

	/// <summary>A breakable block (tag Breakable, a shot's layer) and the debris that DebrisManager throws for it.</summary>
	public static BreakableScript Block(float x, float y, float width = 1f, float height = 1f)
	{
		// Build's block at (20, 1.5), 1 wide and 3 high, spans x 19.5 to 20.5 and y 0 to 3,
		// standing on the floor.
		BoxCollider2D c = Box("Block", x, y, width, height, BlockLayer, "Breakable");
		BreakableScript b = c.gameObject.AddComponent<BreakableScript>();
		b.c = c;
		b.rend = c.gameObject.AddComponent<MeshRenderer>();
		// The materials carry no shader; only their names tell them apart.
		b.rend.sharedMaterial = new Material((Shader)null) { name = "Block" };
		b.blink_mat = new Material((Shader)null) { name = "Blink" };
		// A DebrisManager is created only when none is found, so later blocks share the first one.
		if (UnityEngine.Object.FindObjectsOfType<DebrisManager>().Length == 0) Debris();
		return b;
	}

	public static DebrisManager Debris()
	{
		GameObject g = Obj("DebrisManager");
		DebrisManager m = g.AddComponent<DebrisManager>();
		DebrisScript d = Child<DebrisScript>("Debris", g.transform);
		d.a = d.gameObject.AddComponent<AudioSource>();
		d.particles = new[] { d.gameObject.AddComponent<ParticleSystem>() };
		d.t = new Transform[2];
		d.p = new Piece[2];
		d.rb = new Rigidbody2D[2];
		// Two pieces, each with a renderer and a Rigidbody2D, are listed in d.p, d.t and d.rb
		// under the same index and start hidden.
		for (int i = 0; i < 2; i++)
		{
			Piece piece = Child<Piece>("Piece" + i, d.transform);
			piece.rend = piece.gameObject.AddComponent<MeshRenderer>();
			d.p[i] = piece;
			d.t[i] = piece.transform;
			d.rb[i] = piece.gameObject.AddComponent<Rigidbody2D>();
			piece.gameObject.SetActive(false);
		}
		// The manager's only debris entry is this one Debris object.
		m.debris = new[] { d.transform };
		return m;
	}

	/// <summary>The example's level: a floor from x = -20 to 100, start line at 2, a key at 10, a block at 20, finish line at 30.</summary>
	public static void Build()
	{
		Managers();
		GameManagerAndUI(20f);
		// Centred at x = 40 and 120 wide, the floor spans x -20 to 100 with its top at y = 0; the
		// wall below spans x -20 to -19 and y 0 to 20.
		Box("Floor", 40f, -0.5f, 120f, 1f);
		Box("WallLeft", -19.5f, 10f, 1f, 20f);
		// The player start (-2, 0.5) matches the Player call below; the camera is limited to the
		// rectangle from (-15, -10) to (120, 60).
		Setup(new Vector3(-2f, 0.5f, 0f), 2f, 30f, new Vector2(-15f, -10f), new Vector2(120f, 60f));
		Player(-2f, 0.5f);
		Key(10f, 0.5f);
		Block(20f, 1.5f, 1f, 3f);
	}

	public static void Add()
	{
		SceneManager.AddScene(Index, "Level_1-1", Build);
	}
}
