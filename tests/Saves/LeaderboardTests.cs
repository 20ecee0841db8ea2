/*
 * Tests play short levels with Steam objects running, then open the menu's leaderboards screen, to
 * check uploads, board choice, range switching and achievements. Start resets the engine and the
 * speedrun statics before loading a level. Play drives the player with the Horizontal axis until
 * Reset_GameManager.timerStarted turns on and off again. Best, Record and Names read results back
 * from the boards, PlayerPrefs and the card texts. Upload fills boards with other names and then
 * sets the player name back to "Player", so that later uploads by the game count as the player's.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class LeaderboardTests : GameTest
{
	// Engine.Reset leaves the Steam stand-in's boards and achievements as they are.
	public LeaderboardTests()
	{
		// xUnit makes a new instance for each test, so every test starts with empty boards and no
		// achievements.
		SteamUserStats.Reset();
	}

	static void Steam()
	{
		GameObject g = LevelScene.Obj("Steam");
		g.AddComponent<SteamManager>();
		g.AddComponent<MySteam>();
	}

	// A level with Steam running: start line at 2, finish line at 8.
	static void Level()
	{
		LevelScene.Managers();
		Steam();
		LevelScene.GameManagerAndUI(new float[54]);
		LevelScene.Box("Floor", 20f, -0.5f, 60f, 1f);
		LevelScene.Setup(new Vector3(0f, 0.5f, 0f), 2f, 8f, new Vector2(-15f, -10f), new Vector2(60f, 60f));
		LevelScene.Player(0f, 0.5f);
	}

	// The menu with the leaderboards screen open: boards SpeedrunS0..S6, three cards.
	static void Menu()
	{
		LevelScene.Obj("Main").AddComponent<Main>();
		Steam();
		LevelScene.Obj("Input").AddComponent<Reset_InputHelper>();
		LeadersUI ui = LevelScene.Obj("Leaders").AddComponent<LeadersUI>();
		ui.cg = ui.gameObject.AddComponent<CanvasGroup>();
		ui.lLabel = LevelScene.Child<Text>("Board", ui.transform);
		ui.rangeText = LevelScene.Child<Text>("Range", ui.transform);
		ui.leadersText = LevelScene.Child<Text>("Title", ui.transform);
		ui.lNames = Enumerable.Range(0, 7).Select(i => "SpeedrunS" + i).ToArray();
		ui.cards = new PlayerCard[3];
		for (int i = 0; i < 3; i++)
		{
			PlayerCard c = ui.cards[i] = LevelScene.Child<PlayerCard>("Card" + i, ui.transform);
			c.cg = c.gameObject.AddComponent<CanvasGroup>();
			// Each card has rank, name and time texts, in that order; Names reads index 1.
			c.texts = new[] { "Rank", "Name", "Time" }.Select(n => LevelScene.Child<Text>(n, c.transform)).ToArray();
		}
	}

	// A new start of the player on a level, in a run of its section (as StartSpeedrunOverride sets it) or not.
	static void Start(int buildIndex, bool speedrun)
	{
		Engine.Reset();
		SceneManager.AddScene(buildIndex, "Level", Level);
		// gameState 1 marks a speedrun; the index and time start from zero, as at the start of a
		// run.
		Reset_GameManager.gameState = speedrun ? 1 : 0;
		Reset_GameManager.speedrunIndex = 0;
		Reset_GameManager.speedrunTime = 0f;
		// Levels start at build index 2, so build index 11 is level 9, and Helper.SectionIndex
		// turns that into section 1.
		Reset_GameManager.srSectionIndex = Helper.SectionIndex(buildIndex - 2);
		Load(buildIndex);
	}

	// Runs over the start line, stands for some seconds and runs on over the finish line; a run is
	// then on its section's ninth level.
	static void Play(float stand)
	{
		Input.SetAxis("Horizontal", 1f);
		// The 600-frame cap ends the loop if the player never reaches the line, so the test fails
		// instead of hanging.
		for (int i = 0; i < 600 && !Reset_GameManager.timerStarted; i++) Engine.Frame();
		Input.SetAxis("Horizontal", 0f);
		Engine.Run(stand);
		if (Reset_GameManager.gameState == 1) Reset_GameManager.speedrunIndex = 9;
		Input.SetAxis("Horizontal", 1f);
		// The loop waits for the timer to stop at the finish line; the extra 0.5 s lets the
		// results and uploads happen.
		for (int i = 0; i < 600 && Reset_GameManager.timerStarted; i++) Engine.Frame();
		Input.SetAxis("Horizontal", 0f);
		Engine.Run(0.5f);
	}

	static int Best(string board)
	{
		int ms = 0;
		// Reads the first entry of the friends range; the 1 s run lets the callback fire, and an
		// empty board gives 0.
		SteamUserStats.DownloadScores(board, LeaderboardRange.Friends, 0, 0, e => ms = e.Count > 0 ? e[0].time : 0);
		Engine.Run(1f);
		return ms;
	}

	static int Record(int section)
	{
		// The record is stored in seconds and the boards hold milliseconds, so 12.5 s compares as
		// 12500.
		return Mathf.RoundToInt(PlayerPrefs.GetFloat("Speedrun" + section) * 1000);
	}

	static string Names()
	{
		// Empty cards show "-", so "Player,-,-" means only one entry.
		return string.Join(",", LeadersUI.instance.cards.Select(c => c.texts[1].text));
	}

	static void Step(string axis, float value)
	{
		Input.SetAxis(axis, value);
		Engine.Frame();
		Input.SetAxis(axis, 0f);
		// The axis is held for one frame, so the screen moves exactly one step, and the 1.5 s lets
		// the new board load.
		Engine.Run(1.5f);
	}

	// Other players' times on a board.
	static void Upload(string board, params (string name, int ms)[] entries)
	{
		foreach ((string name, int ms) in entries)
		{
			SteamUserStats.playerName = name;
			SteamUserStats.UploadScore(board, ms);
		}
		SteamUserStats.playerName = "Player";
	}

	[Fact]
	public void SectionRecordGoesToItsBoardAndShowsOnTheCards()
	{
		Upload("SpeedrunS0", ("Rival", 90000));
		Upload("SpeedrunS1", ("Rival", 80000));
		Start(2, true);
		Play(0f);

		// From the results to the menu through the loading scene; the leaderboards screen is open there.
		SceneManager.AddScene(0, "Loading", () => LevelScene.Obj("Loading").AddComponent<LoadingScreenManager>().loadingIcon = LevelScene.Obj("Icon").AddComponent<Image>());
		SceneManager.AddScene(1, "Menu", Menu);
		// The level hands over to the menu through the loading scene; 5 s covers both loads and
		// the board download.
		Reset_GameManager.instance.LoadLevel(1);
		Engine.Run(5f);
		Assert.Equal("Section 1", LeadersUI.instance.lLabel.text);
		Assert.Equal(new[] { "1", "Player", Helper.FormatTime(Record(0) / 1000f) }, LeadersUI.instance.cards[0].texts.Select(t => t.text));
		Assert.Equal("Player,Rival,-", Names());

		// From the first range, one step left wraps to FRIENDS, where only the player shows; one
		// step up moves to the section 2 board.
		Step("Horizontal", -1f);
		Assert.Equal("< FRIENDS >", LeadersUI.instance.rangeText.text);
		Assert.Equal("Player,-,-", Names());
		Step("Vertical", 1f);
		Assert.Equal("Section 2", LeadersUI.instance.lLabel.text);
		Assert.Equal("Rival,-,-", Names());
	}

	[Fact]
	public void RangesAndBoardsWrapAndAroundMeCentresOnThePlayer()
	{
		Upload("SpeedrunS0", ("R1", 1000), ("R2", 2000), ("Player", 3000), ("R3", 4000), ("R4", 5000));
		SceneManager.AddScene(1, "Menu", Menu);
		Load(1, 1.5f);
		Assert.Equal("R1,R2,Player", Names());
		// One step right goes to AROUND ME, which centres on Player; two more steps come back to
		// GLOBAL.
		Step("Horizontal", 1f);
		Assert.Equal("< AROUND ME >", LeadersUI.instance.rangeText.text);
		Assert.Equal("R2,Player,R3", Names());
		Step("Horizontal", 1f);
		Step("Horizontal", 1f);
		Assert.Equal("< GLOBAL >", LeadersUI.instance.rangeText.text);
		Assert.Equal("R1,R2,Player", Names());

		Step("Horizontal", 1f);
		// Stepping down from Section 1 wraps to FULL GAME, which is empty here, and the range goes
		// back to index 0.
		Step("Vertical", -1f);
		Assert.Equal("FULL GAME", LeadersUI.instance.lLabel.text);
		Assert.Equal(0, MySteam.instance.range);
		Assert.Equal("-,-,-", Names());
		Step("Vertical", 1f);
		Assert.Equal("Section 1", LeadersUI.instance.lLabel.text);
		Assert.Equal("R1,R2,Player", Names());
	}

	[Fact]
	public void OnlyABetterSectionRunIsUploadedAndTheFirstStepOnlyOnce()
	{
		Start(2, true);
		Play(2f);
		int first = Record(0);
		// The first run's record is uploaded and grants TheFirstStep.
		Assert.Equal(first, Best("SpeedrunS0"));
		Assert.True(SteamUserStats.GetAchievement("TheFirstStep"));

		SteamUserStats.ResetAllStats();
		Start(2, true);
		// A slower run, with 4 s of standing, leaves the board at the first time; a faster one
		// replaces it.
		Play(4f);
		Assert.Equal(first, Best("SpeedrunS0"));
		Start(2, true);
		Play(0f);
		Assert.True(Record(0) < first);
		Assert.Equal(Record(0), Best("SpeedrunS0"));
		// Build index 11 is in section 1, so this run goes to SpeedrunS1.
		Start(11, true);
		Play(0f);
		Assert.Equal(Record(1), Best("SpeedrunS1"));
		Assert.False(SteamUserStats.GetAchievement("TheFirstStep"));
	}

	[Fact]
	public void AchievementsFollowTheirConditionsAndF4ClearsThem()
	{
		// TheRunner: the last level finished once progress has reached it; not the level before.
		PlayerPrefs.SetInt("Progress", 52);
		Start(54, false);
		Play(0f);
		// Finishing build index 54 raises Progress from 52 to 53, without the achievement.
		Assert.Equal(53, PlayerPrefs.GetInt("Progress"));
		Assert.False(SteamUserStats.GetAchievement("TheRunner"));
		Start(55, false);
		Play(0f);
		Assert.True(SteamUserStats.GetAchievement("TheRunner"));

		// BeatTheRecord0: level 1 in under 5 s.
		Start(2, false);
		Play(5f);
		Assert.False(SteamUserStats.GetAchievement("BeatTheRecord0"));
		Start(2, false);
		Play(0f);
		Assert.True(SteamUserStats.GetAchievement("BeatTheRecord0"));

		// TheKing: Judge at 100%.
		for (int i = 0; i < 54; i++)
		{
			PlayerPrefs.SetInt("TargetTimeReached_l" + i, 1);
			PlayerPrefs.SetInt("AllKeysCollected_l" + i, 1);
		}
		// The Judge is built on an inactive object so that its fields are set before it wakes;
		// turning it on then starts it.
		GameObject g = new GameObject("Judge");
		g.SetActive(false);
		Judge judge = g.AddComponent<Judge>();
		judge.text = g.AddComponent<Text>();
		judge.cg = g.AddComponent<CanvasGroup>();
		g.SetActive(true);
		judge.StopGlitch();
		Assert.True(SteamUserStats.GetAchievement("TheKing"));

		Press(KeyCode.F4);
		// F4 clears all three achievements granted above.
		Assert.DoesNotContain(new[] { "TheRunner", "BeatTheRecord0", "TheKing" }, SteamUserStats.GetAchievement);
	}
}
