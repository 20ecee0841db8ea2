/*
 * Builds the game's last scene and a lone Judge, and checks the ending and a boss. AddEnd
 * registers the end scene at 56, plus the loading and title scenes that the run ends in. Pad makes
 * the trigger boxes that hold TheEnd, the credits trigger and the teleport pad. The first test
 * walks the player into TheEnd, then waits for the judge's text, the credits, the music change and
 * the title scene. The others check which saved flags the Judge counts, and that a boss returns to
 * its place facing its target while shaking the camera.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class EndTests : GameTest
{
	static T Pad<T>(string name, float x, float y, float size) where T : Component
	{
		BoxCollider2D c = LevelScene.Box(name, x, y, size, size, 2); // Ignore Raycast, so dashes pass
		// A trigger lets the player walk into the box instead of being stopped by it.
		c.isTrigger = true;
		return c.gameObject.AddComponent<T>();
	}

	// The last scene (56): TheEnd at x = 6 with its Judge, then above it the credits trigger and
	// the teleport pad that ends play.
	static void AddEnd()
	{
		SceneManager.AddScene(56, "TheEnd", () =>
		{
			LevelScene.Managers();
			LevelScene.GameManagerAndUI(new float[54]);
			LevelScene.Box("Floor", 0f, -0.5f, 60f, 1f);
			LevelScene.Setup(new Vector3(0f, 0.5f, 0f), 2f, 20f, new Vector2(-15f, -10f), new Vector2(40f, 60f));
			LevelScene.Player(0f, 0.5f);
			TheEnd end = Pad<TheEnd>("TheEnd", 6f, 0.5f, 1f);
			end.ps = end.gameObject.AddComponent<ParticleSystem>();
			end.a = end.gameObject.AddComponent<AudioSource>();
			end.a.clip = LevelScene.Clip("End", 10f);
			end.j = LevelScene.Child<Judge>("Judge", end.transform);
			end.j.cg = end.j.gameObject.AddComponent<CanvasGroup>();
			end.j.text = LevelScene.Child<Text>("Text", end.j.transform);
			TriggerScript credits = Pad<TriggerScript>("CreditsTrigger", 6f, 6f, 2f);
			credits.activating_list = new Transform[0];
			credits.cr = LevelScene.Child<Credits>("Credits", credits.transform);
			credits.cr.cg = credits.cr.gameObject.AddComponent<CanvasGroup>();
			credits.cr.labelText = LevelScene.Child<Text>("Label", credits.cr.transform);
			credits.cr.fwText = LevelScene.Child<Text>("FinalWords", credits.cr.transform);
			credits.cr.logoImage = LevelScene.Child<Image>("Logo", credits.cr.transform);
			credits.cr.sprites = new Sprite[3];
			Teleport_Script pad = Pad<Teleport_Script>("CreditsPad", 6f, 14f, 2f);
			pad.cr = true;
			LevelScene.Child<ParticleSystem>("Point", pad.transform, 0f, 10f);
		});
		// The run is expected to end on build index 1, so both the loading scene at 0 and the
		// title at 1 must be registered for that change.
		SceneManager.AddScene(0, "Loading", () => LevelScene.Obj("Loading").AddComponent<LoadingScreenManager>().loadingIcon = LevelScene.Obj("Icon").AddComponent<Image>());
		SceneManager.AddScene(1, "Title", () => LevelScene.Obj("Title"));
	}

	[Fact]
	public void TheEndJudgesTheSavesThenTheCreditsPlayAndReturnToTheTitle()
	{
		PlayerPrefs.SetInt("Progress", 53);
		// The loops set all 54 key flags and 27 time flags: 81 of 108, which is the 75% the judge
		// is expected to show.
		for (int i = 0; i < 54; i++) PlayerPrefs.SetInt("AllKeysCollected_l" + i, 1);
		for (int i = 0; i < 27; i++) PlayerPrefs.SetInt("TargetTimeReached_l" + i, 1);
		AddEnd();
		Load(56, 1f);
		PlayerScript player = PlayerScript.instance;
		TheEnd end = Object.FindObjectOfType<TheEnd>();
		Input.SetAxis("Horizontal", 1f);
		// Holds right until TheEnd makes the player's body kinematic, which the test reads as the
		// player being caught at x 6; the loop is capped at 300 frames.
		for (int i = 0; i < 300 && !player.rb.isKinematic; i++) Engine.Frame();
		Input.SetAxis("Horizontal", 0f);
		Assert.Equal(6f, player.t.position.x, 1);
		Engine.Run(9f);
		Assert.Equal("COMPLETION 75%", end.j.text.text);
		Engine.Run(4f);
		Assert.Equal("A GAME BY", Object.FindObjectOfType<Credits>().labelText.text);
		Assert.False(player.gameObject.activeSelf);
		// When the credits start the player is hidden and the music has switched to track 3.
		Assert.Equal(3, MusicBox.instance.current_index);
		Engine.Run(40f);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void JudgeCountsOnlyFlagsSetToOneOfTheFiftyFourLevels()
	{
		PlayerPrefs.SetInt("TargetTimeReached_l0", 1);
		PlayerPrefs.SetInt("AllKeysCollected_l53", 1);
		// l54 is past the last index 53 and l5 holds 2 rather than 1, so neither is counted. 2 of
		// 108 is 1.85%, which is shown as 2%, so the value is rounded rather than cut off.
		PlayerPrefs.SetInt("AllKeysCollected_l54", 1);
		PlayerPrefs.SetInt("TargetTimeReached_l5", 2);
		LevelScene.Obj("Main").AddComponent<Main>();
		GameObject g = LevelScene.Obj("Judge");
		// The object stays inactive while cg and text are filled in, because Unity runs a new
		// component's Awake and OnEnable only once its GameObject is active.
		g.SetActive(false);
		Judge judge = g.AddComponent<Judge>();
		judge.cg = g.AddComponent<CanvasGroup>();
		judge.text = LevelScene.Child<Text>("Text", judge.transform);
		g.SetActive(true);
		// Called so the final text is in place without waiting for the glitch to end.
		judge.StopGlitch();
		Assert.Equal("COMPLETION 2%", judge.text.text); // 2 of 108
	}

	[Fact]
	public void BossShakesTheCameraButKeepsItsPlaceFacingItsTarget()
	{
		Transform target = LevelScene.Obj("Target", null, 0f, 10f).transform;
		BossScript boss = LevelScene.Obj("Boss").AddComponent<BossScript>();
		boss.target = target;
		Engine.Frame();
		// Knocked 3 units off its place; after two seconds it must be back at the origin, facing
		// within 15 degrees of the target above it, with the camera shake between 0.1 and 2.
		boss.transform.position = new Vector3(3f, 0f, 0f);
		Engine.Run(2f);
		Assert.Equal(0f, boss.transform.position.magnitude, 2);
		Assert.InRange(Vector3.Angle(boss.transform.forward, Vector3.up), 0f, 15f);
		Assert.InRange(CameraScript.shakeMgt, 0.1f, 2f);
	}
}
