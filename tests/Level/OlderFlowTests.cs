/*
 * Builds the older style of level and its menus in code, and checks their flow. It covers
 * GameManager timing and records, which ButtonControl buttons show, the speedrun tally, the cheat
 * keys, UIM's menus, the main menu and the demo end. AddOlderLevel registers a level at build
 * index 2 with trigger borders, limit objects, the player, a GameManager, ButtonControl, and a UIM
 * holding Menu2 and Results. RunOlderLevel loads that level, holds right while GameManager's
 * static timer starts and stops, and lets the results settle. Menu fills any menu type's fields by
 * reflection. Step gives one frame of vertical input.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class OlderFlowTests : GameTest
{
	static Text T(string name, Transform parent = null) { return LevelScene.Child<Text>(name, parent); }

	// A pause canvas with the UIM that opens its menus.
	static UIM Uim()
	{
		UIM uim = LevelScene.Obj("UIM").AddComponent<UIM>();
		uim.c_obj = LevelScene.Obj("Canvas", uim.transform);
		uim.c = uim.c_obj.AddComponent<Canvas>();
		uim.a = uim.gameObject.AddComponent<AudioSource>();
		return uim;
	}

	// A menu: an Image with its CanvasGroup, four items and the frame.
	static M Menu<M>(Transform parent) where M : MonoBehaviour
	{
		Image image = LevelScene.Child<Image>(typeof(M).Name, parent);
		image.gameObject.AddComponent<CanvasGroup>();
		M menu = image.gameObject.AddComponent<M>();
		RectTransform[] items = new RectTransform[4];
		for (int i = 0; i < 4; i++) items[i] = T("Item" + i, image.transform).rectTransform;
		// Each menu type must declare public fields named btn, t and frame. GetField returns null
		// otherwise, and SetValue then throws.
		typeof(M).GetField("btn").SetValue(menu, items);
		typeof(M).GetField("t").SetValue(menu, image.rectTransform);
		typeof(M).GetField("frame").SetValue(menu, LevelScene.Child<Image>("Frame", image.transform).rectTransform);
		return menu;
	}

	static void Step(float vertical)
	{
		Input.SetAxis("Vertical", vertical);
		Engine.Frame();
		// The axis is cleared after one frame, so each Step moves the menu at most once.
		Input.SetAxis("Vertical", 0f);
	}

	// An older level at build index 2: borders named as the old scenes name them (start at 2,
	// finish at 12), the camera limits as objects, GameManager, ButtonControl and UIM with Menu2,
	// Results and the message line.
	static void AddOlderLevel(bool rhomb = false)
	{
		SceneManager.AddScene(2, "Older", () =>
		{
			LevelScene.Managers();
			LevelScene.Box("Floor", 10f, -0.5f, 80f, 1f);
			LevelScene.Obj("Left_Down", null, -15f, -10f);
			LevelScene.Obj("Right_Up", null, 100f, 60f);
			foreach (int x in new[] { 2, 12 })
			{
				BoxCollider2D b = LevelScene.Box(x == 2 ? "Border" : "Border (1)", x, 4f, 1f, 12f);
				b.isTrigger = true;
				// Only the border at x 12 is the finish; the one at 2 starts the timer.
				b.gameObject.AddComponent<BorderScript>().finish = x == 12;
			}
			// The rhomb hangs at y 8, above a player running on the floor, so it is always missed;
			// this shows as KEYS 0/1.
			if (rhomb) LevelScene.Obj("Rhomb", null, 5f, 8f).tag = "Rhomb";
			LevelScene.Player(0f, 0.5f);
			GameManager gm = LevelScene.Obj("GameManager").AddComponent<GameManager>();
			gm.timeLabel = T("Time"); gm.bestTimeLabel = T("Best"); gm.rhombLabel = T("Rhombs"); gm.speedrunLabel = T("Speedrun");
			gm.achs = new AchievnentCard[0];
			ButtonControl bc = LevelScene.Obj("Buttons").AddComponent<ButtonControl>();
			// The tests read these by index: 0 is Retry, 1 is Next and 2 is Menu.
			bc.buttons = new[] { LevelScene.Obj("Retry"), LevelScene.Obj("Next"), LevelScene.Obj("Menu") };
			UIM uim = Uim();
			Menu2 menu2 = Menu<Menu2>(uim.c_obj.transform);
			menu2.cg = menu2.GetComponent<CanvasGroup>();
			Results results = Menu<Results>(uim.c_obj.transform);
			results.time = T("Time", results.transform); results.old_time = T("OldTime", results.transform); results.bonus = T("Bonus", results.transform);
			// The UIM test casts menus[0] to Menu2 and menus[1] to Results, so this order matters.
			uim.menus = new MonoBehaviour[] { menu2, results };
			UIMessage message = LevelScene.Obj("Message").AddComponent<UIMessage>();
			message.cg = message.gameObject.AddComponent<CanvasGroup>();
			message.msgText = T("Text", message.transform);
		});
	}

	static GameManager RunOlderLevel()
	{
		Load(2, 1f);
		// Both loops wait on GameManager's static timer: first for the start border to start it,
		// then for the finish border to stop it.
		Input.SetAxis("Horizontal", 1f);
		while (!GameManager.timerStarted) Engine.Frame();
		while (GameManager.timerStarted) Engine.Frame();
		Input.SetAxis("Horizontal", 0f);
		Engine.Run(0.5f);
		return Object.FindObjectOfType<GameManager>();
	}

	[Fact]
	public void OlderLevelTimesTheRunAndSavesRecordAndProgress()
	{
		AddOlderLevel();
		GameManager gm = RunOlderLevel();
		Assert.True(GameManager.levelTime > 0f);
		Assert.Equal(Helper.FormatTime(GameManager.levelTime), gm.timeLabel.text);
		Assert.Equal(GameManager.levelTime, PlayerPrefs.GetFloat("Time0"));
		Assert.Equal("NO RECORD", gm.bestTimeLabel.text);
		Assert.Equal("ALL KEYS\nCOLLECTED", gm.rhombLabel.text);
		Assert.Equal(1, PlayerPrefs.GetInt("Rhombs0"));
		Assert.Equal(1, PlayerPrefs.GetInt("Progress"));
		Assert.Equal(0, UIManager.menuIndex);
		ButtonControl bc = Object.FindObjectOfType<ButtonControl>();
		Assert.True(bc.buttons[0].activeSelf);
		Assert.False(bc.buttons[1].activeSelf);
		Assert.False(bc.buttons[2].activeSelf);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void OlderRecordStandsUnlessBeatenAndMissedRhombsShow()
	{
		AddOlderLevel(true);
		PlayerPrefs.SetInt("Progress", 1);
		// A best of 0.05 s beats any real run, so it stands and shows as BEST TIME 0:050. A best
		// of 1000 s is beaten, so the run's time replaces it with NEW RECORD.
		foreach (float best in new[] { 0.05f, 1000f })
		{
			PlayerPrefs.SetFloat("Time0", best);
			GameManager gm = RunOlderLevel();
			Assert.Equal(best < 1f ? "BEST TIME 0:050" : "NEW RECORD!", gm.bestTimeLabel.text);
			Assert.Equal(best < 1f ? best : GameManager.levelTime, PlayerPrefs.GetFloat("Time0"));
			Assert.Equal("KEYS\n0/1", gm.rhombLabel.text);
			Assert.Equal(0, PlayerPrefs.GetInt("Rhombs0"));
		}
	}

	[Fact]
	public void ButtonsOfferNextForAFinishedSectionTheMenuInSpeedrunsAndNoRetryWhenDead()
	{
		AddOlderLevel();
		// With progress at 9, Next is offered after loading. A death in speedrun mode then leaves
		// only the Menu button.
		GameManager.progress = 9;
		Load(2, 0.5f);
		ButtonControl bc = Object.FindObjectOfType<ButtonControl>();
		Assert.True(bc.buttons[1].activeSelf);
		Assert.False(bc.buttons[2].activeSelf);
		GameManager.speedrunMode = true;
		PlayerScript.instance.Die();
		Engine.Frame();
		Assert.False(bc.buttons[0].activeSelf);
		Assert.False(bc.buttons[1].activeSelf);
		Assert.True(bc.buttons[2].activeSelf);
	}

	[Fact]
	public void OlderSpeedrunCountsTheSectionDownAndShowsTheTotalAfterItsLastLevel()
	{
		AddOlderLevel();
		Load(2, 0.5f);
		Object.FindObjectOfType<GameManager>().StartSpeedrun();
		GameManager gm = RunOlderLevel();
		Assert.Contains("Section 1 1/9", gm.speedrunLabel.text);
		// After one level the index is 8 and the label reads 1/9, so the index counts the levels
		// left, and setting it to 1 makes the next run the section's last.
		Assert.Equal(8, GameManager.speedrunIndex);
		Assert.Equal(GameManager.levelTime, GameManager.speedrunTime);
		Assert.True(string.IsNullOrEmpty(gm.timeLabel.text));
		float first = GameManager.speedrunTime;
		GameManager.speedrunIndex = 1; // as on the section's ninth level
		gm = RunOlderLevel();
		// The total is the first level's time plus this one, within 3 decimals. It is shown, saved
		// as Speedrun0, and ends speedrun mode.
		Assert.Equal(first + GameManager.levelTime, GameManager.speedrunTime, 3);
		Assert.Equal(Helper.FormatTime(GameManager.speedrunTime), gm.timeLabel.text);
		Assert.Equal(GameManager.speedrunTime, PlayerPrefs.GetFloat("Speedrun0"));
		Assert.Equal("Section 1", gm.rhombLabel.text);
		Assert.False(GameManager.speedrunMode);
	}

	[Fact]
	public void ADeathInAnOlderLevelEndsInARestart()
	{
		AddOlderLevel();
		Load(2, 0.5f);
		PlayerScript.instance.Die();
		Engine.Run(3f);
		Assert.False(PlayerScript.dead);
		Assert.Equal(0f, PlayerScript.instance.t.position.x, 2);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void CheatKeysToggleGodModeSkipUnlockEraseAndLoadScene56()
	{
		AddOlderLevel();
		Load(2, 0.5f);
		// Each cheat is checked right after its key: F1 turns on god mode, F2 moves the player to
		// x 11, F3 sets progress 53 in memory and in PlayerPrefs, F4 deletes the Progress key and
		// F5 loads scene 56.
		Press(KeyCode.F1);
		Assert.True(PlayerScript.GOD_MODE);
		Press(KeyCode.F2);
		Assert.Equal(11f, PlayerScript.instance.t.position.x, 1);
		Press(KeyCode.F3);
		Assert.Equal(53, GameManager.progress);
		Assert.Equal(53, PlayerPrefs.GetInt("Progress"));
		Press(KeyCode.F4);
		Assert.False(PlayerPrefs.HasKey("Progress"));
		Press(KeyCode.F5);
		Assert.Equal(56, SceneManager.GetActiveScene().buildIndex);
	}

	[Fact]
	public void UimOpensMenu2AndResultsWhichResumeReloadAndTallySpeedrunLevels()
	{
		AddOlderLevel();
		SceneManager.AddScene(57, "SpeedrunResults", null);
		RunOlderLevel();
		UIM uim = Object.FindObjectOfType<UIM>();
		Menu2 menu = (Menu2)uim.menus[0];
		Results results = (Results)uim.menus[1];
		// The player's time from the finished run must be above zero; it is later saved as
		// MyTime0.
		float t = UIM.player_timer;
		Assert.True(t > 0f);
		Press("Escape");
		Assert.Equal(1f, menu.cg.alpha);
		Press(KeyCode.N); // dropped while paused
		Assert.Equal(0f, results.GetComponent<CanvasGroup>().alpha);
		// Action on Menu2's first item resumes: after a second the game is unpaused and the canvas
		// is hidden.
		Press("Action");
		Engine.Run(1f);
		Assert.False(UIM.paused);
		Assert.Equal(0f, menu.cg.alpha);
		Assert.False(uim.c_obj.activeSelf);

		Press(KeyCode.N);
		Assert.Equal(1f, results.GetComponent<CanvasGroup>().alpha);
		Assert.Equal("NO DATA", results.old_time.text);
		// With no earlier entry the panel shows NO DATA, and this run's time is saved.
		Assert.Equal(t, PlayerPrefs.GetFloat("MyTime0"));
		Assert.Equal("BONUS <color=yellow>0/0</color>", results.bonus.text);
		Press("Action");
		Engine.Run(1f);
		Assert.False(UIM.paused);
		SpeedrunScript.index = 2;
		// 62.283 s is 1 minute, 2 seconds and 283 ms, shown as 01:02:283. The press also takes
		// SpeedrunScript.index from 2 to 1 and records the run as the final time.
		PlayerPrefs.SetFloat("MyTime0", 62.283f);
		Press(KeyCode.N);
		Assert.Equal("BEST TIME 01:02:283", results.old_time.text);
		Assert.Equal(1, SpeedrunScript.index);
		Assert.Equal(t, SpeedrunScript.final_time);
		Assert.False(UIM.paused);

		Press("Escape");
		Step(-1f); // to Menu2's second item, which reloads the level
		Press("Action");
		Engine.Run(3f);
		Assert.NotSame(uim, Object.FindObjectOfType<UIM>());
		// The earlier press left SpeedrunScript.index at 1. After the reload, N is expected to
		// load the SpeedrunResults scene registered at 57.
		Press(KeyCode.N);
		Assert.Equal("SpeedrunResults", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void MainMenuOpensThePageFromItsThirdItemAndQuitsFromItsLast()
	{
		SceneManager.AddScene(1, "Title", () =>
		{
			UIM uim = Uim();
			MainMenu menu = Menu<MainMenu>(null);
			menu.tip = T("Tip", menu.transform); menu.greenlight_page = "page";
			uim.menus = new MonoBehaviour[] { menu };
		});
		Load(1, 0.5f);
		Press("Escape");
		// The two P presses are expected to move the selection from the first item to the third,
		// whose Action opens greenlight_page.
		Press(KeyCode.P);
		Press(KeyCode.P);
		Press("Action");
		Assert.Equal("page", Application.lastOpenedURL);
		// One more step down reaches the last item, whose Action asks the application to quit.
		Step(-1f);
		Press("Action");
		Engine.Run(1f);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void DemoEndEasesOutAndLeavesForTheTitleDemoAndFullGameEntriesFollowTheirFlags()
	{
		// Demo is on and Progress is 53. The demo-only object must be inactive and the full game
		// object active after loading.
		SectionScript.demo = true;
		PlayerPrefs.SetInt("Progress", 53);
		SceneManager.AddScene(3, "DemoEnd", () =>
		{
			LevelScene.Managers();
			Camera cam = LevelScene.Obj("Camera").AddComponent<Camera>();
			cam.tag = "MainCamera";
			DemoEnd end = cam.gameObject.AddComponent<DemoEnd>();
			end.cam = cam; end.bgImage = LevelScene.Child<SpriteRenderer>("Background", cam.transform); end.demoText = T("Text", cam.transform);
			LevelScene.Obj("DemoOnly", cam.transform).AddComponent<Demo>();
			LevelScene.Obj("FullGame", cam.transform).AddComponent<FullGameControll>();
		});
		Load(3, 1f);
		DemoEnd demoEnd = Object.FindObjectOfType<DemoEnd>();
		Assert.False(demoEnd.transform.Find("DemoOnly").gameObject.activeSelf);
		Assert.True(demoEnd.transform.Find("FullGame").gameObject.activeSelf);
		Assert.Equal(string.Format(Main.strings[48].ToUpper(), System.Environment.NewLine), demoEnd.demoText.text);
		// The camera has zoomed to an orthographic size between 1 and 3, and the background is no
		// longer clear.
		Assert.InRange(demoEnd.cam.orthographicSize, 1f, 3f);
		Assert.NotEqual(Color.clear, demoEnd.bgImage.color);
		Assert.Equal(0, UIManager.menuIndex);
		// Fade_Out with 5 is expected to leave for the title scene at build index 1 by the next
		// frame.
		Camera.main.SendMessage("Fade_Out", 5);
		Engine.Frame();
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
	}
}
