/*
 * Plays speedruns across registered levels and checks the counter text srIndexText, the clock
 * speedrunTime, the stored records and gameState. A run is started from the pause menu, from a
 * level selector or by a restart call, and RunOn then finishes one level at a time by holding
 * right. Several tests write the static fields of Reset_GameManager directly to start a case
 * midway through a run. Those statics carry the run from one level load to the next.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class SpeedrunTests : GameTest
{
	// Levels 2..n+1: finish at 12, right limit at 20.
	static void AddLevels(int count)
	{
		// AddLevels(9) registers build indices 2 to 10, the nine levels of one section.
		for (int i = 2; i < 2 + count; i++) AddLevel(i, 12f, 20f);
	}

	// Runs right until the next level is in (or the results show) and returns its build index.
	static int RunOn()
	{
		int from = SceneManager.GetActiveScene().buildIndex;
		Input.SetAxis("Horizontal", 1f);
		// The loop stops on a scene change, on the results screen or after 1200 frames. At the cap
		// the start index comes back, so a stuck run fails the caller's assertion instead of
		// looping forever.
		for (int i = 0; i < 1200 && SceneManager.GetActiveScene().buildIndex == from && !Reset_GameManager.instance.resultsUI.activeSelf; i++) Engine.Frame();
		Input.SetAxis("Horizontal", 0f);
		// Lets the new level finish loading before its index and UI are read.
		Engine.Run(0.3f);
		return SceneManager.GetActiveScene().buildIndex;
	}

	[Fact]
	public void SectionRunCountsNineLevelsOnOneClockAndKeepsTheRecord()
	{
		// Progress 8 makes the section 1 run item available in the pause menu, as the assertion
		// after Escape shows.
		PlayerPrefs.SetInt("Progress", 8);
		AddLevels(9);
		Load(5, 1f);
		Reset_GameManager gm = Reset_GameManager.instance;
		Press("Escape");
		Assert.True(gm.srMenuItems[0].menuItem.activeSelf);
		gm.StartSpeedrunOverride(); // as that menu item calls it
		Engine.Run(2f);
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal("1/9", gm.srIndexText.text);
		Assert.True(gm.speedrunUI.activeSelf);
		// The first finish lands on level 3 and shows 2/9; level 10 shows 9/9. The clock must grow
		// on every level, so it is never reset between levels.
		for (int level = 3; level <= 10; level++)
		{
			float before = Reset_GameManager.speedrunTime;
			Assert.Equal(level, RunOn());
			Assert.Equal((level - 1) + "/9", gm.srIndexText.text);
			Assert.True(Reset_GameManager.speedrunTime > before);
		}
		// Finishing level 10 ends the section run: the results appear, the record is stored and
		// gameState drops back to 0.
		RunOn();
		Assert.True(gm.resultsUI.activeSelf);
		Assert.Equal("Section 1", gm.results.srLabelText.text);
		Assert.Equal(Helper.FormatTime(Reset_GameManager.speedrunTime), gm.results.timeText.text);
		Assert.Equal(Reset_GameManager.speedrunTime, PlayerPrefs.GetFloat("Speedrun0"));
		Assert.Equal(0, Reset_GameManager.gameState);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void FullGameRunCountsTo54AndOnlyItsLastFinishEndsItAndRestartsFromTheFirstLevel()
	{
		AddLevels(4);
		AddLevel(12, 12f, 20f);
		SceneManager.AddScene(0, "Loading", () => LevelScene.Obj("Loading").AddComponent<LoadingScreenManager>().loadingIcon = LevelScene.Obj("Icon").AddComponent<Image>());
		GameObject selector = new GameObject("LevelSelector");
		selector.SetActive(false);
		// The selector's object is inactive, so its Awake and OnEnable do not run;
		// FullGameSpeedrun is called on the component as it is.
		selector.AddComponent<Mobile_LevelSelector>().FullGameSpeedrun();
		Engine.Run(2f);
		Reset_GameManager gm = Reset_GameManager.instance;
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal("1/54", gm.srIndexText.text);
		// Setting the counter skips the level-by-level count: from 8, the next finish shows 9/54.
		Reset_GameManager.speedrunIndex = 8; // as after eight levels
		Assert.Equal(3, RunOn());
		Assert.Equal("9/54", gm.srIndexText.text);
		Assert.Equal(4, RunOn());
		Assert.Equal("10/54", gm.srIndexText.text);
		// Loading another level mid-run and then restarting must return the run to level 2 and
		// 1/54.
		gm.LoadLevel(12); // level 2-2
		Engine.Run(2f);
		gm.RestartSpeedrun();
		Engine.Run(2f);
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal("1/54", gm.srIndexText.text);
		// With the counter at 53, level 3 becomes the 54th level, and finishing it shows the
		// results even though level 4 is registered.
		Reset_GameManager.speedrunIndex = 53;
		Assert.Equal(3, RunOn());
		Assert.Equal("54/54", gm.srIndexText.text);
		RunOn();
		Assert.True(gm.resultsUI.activeSelf);
		Assert.Equal(Main.strings[69].ToUpper(), gm.results.srLabelText.text);
		// The full-game record is kept under its own key, apart from the section key Speedrun0.
		Assert.Equal(Reset_GameManager.speedrunTime, PlayerPrefs.GetFloat("Speedrun6"));

		gm.RestartSpeedrun(); // from the results
		Engine.Run(2f);
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		// Restarting from the results sets gameState back to 1, while the results alone left it at
		// 0 in the section test.
		Assert.Equal(1, Reset_GameManager.gameState);
		Assert.Equal("1/54", gm.srIndexText.text);
	}

	[Fact]
	public void SectionRecordIsStoredFirstAndThenOnlyWhenBeaten()
	{
		AddLevels(9);
		// Three stored bests are tried: 0 as no record, 100 which this run beats, and 1 which is
		// below the clock's starting value of 5.
		foreach (float best in new[] { 0f, 100f, 1f })
		{
			// The last level of section 1 with the clock running, as the eighth level leaves it.
			Reset_GameManager.gameState = 1;
			Reset_GameManager.speedrunIndex = 8;
			Reset_GameManager.speedrunTime = 5f;
			Reset_GameManager.timerStarted = true;
			PlayerPrefs.SetFloat("Speedrun0", best);
			// The first pass has no manager yet and loads the level fresh; later passes reuse the
			// manager that survived.
			if (Reset_GameManager.instance) { Reset_GameManager.instance.LoadLevel(10); Engine.Run(2f); }
			else Load(10, 1f);
			Reset_GameManager gm = Reset_GameManager.instance;
			Assert.Equal("9/9", gm.srIndexText.text);
			RunOn();
			Engine.Run(0.2f);
			Assert.True(gm.resultsUI.activeSelf);
			// The results show the best stored before this run, so the old value is read before
			// the new one is written.
			Assert.Equal(Helper.FormatTime(best), gm.results.bestText.text);
			Assert.Equal(best == 1f ? 1f : Reset_GameManager.speedrunTime, PlayerPrefs.GetFloat("Speedrun0"));
			// Only beating an existing record lights the glow; a first record written over 0 does
			// not.
			Assert.Equal(best == 100f, gm.results.timeGlow.alpha > 0f);
		}
	}

	[Fact]
	public void RestartAndEndOfARunAndThePlayerRestartInIt()
	{
		AddLevels(3);
		Load(3, 1f);
		Reset_GameManager gm = Reset_GameManager.instance;
		Press("Escape");
		// No Progress is set here, so neither run item shows; StartSpeedrunOverride below still
		// starts a run.
		Assert.False(gm.srMenuItems[0].menuItem.activeSelf); // section 1 not finished yet
		Assert.False(gm.srMenuItems[1].menuItem.activeSelf);
		gm.StartSpeedrunOverride();
		Engine.Run(2f);
		// Leaving at the left edge reloads the same level, and the counter stays at 1/9.
		Input.SetAxis("Horizontal", -1f); // out to the left: the same level again
		Engine.Run(1.5f);
		Input.SetAxis("Horizontal", 0f);
		Engine.Run(2f);
		Assert.Equal("1/9", gm.srIndexText.text);
		Assert.Equal(3, RunOn());
		Assert.Equal("2/9", gm.srIndexText.text);
		Assert.True(gm.srMenuItems[1].menuItem.activeSelf);
		Input.SetAxis("Horizontal", 1f);
		Engine.Run(0.3f);
		float clock = Reset_GameManager.speedrunTime;
		Input.SetAxis("Horizontal", 0f);
		// A player restart inside the run keeps the clock running and counting up from where it
		// was.
		PlayerScript.instance.InstaRestart();
		Engine.Run(0.2f);
		Assert.True(Reset_GameManager.timerStarted);
		Assert.True(Reset_GameManager.speedrunTime > clock);

		gm.RestartSpeedrun();
		Engine.Run(2f);
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal("1/9", gm.srIndexText.text);
		Assert.False(Reset_GameManager.timerStarted);
		Assert.Equal(0f, Reset_GameManager.speedrunTime);

		// Ending the run clears gameState and hides the run UI, but the current scene stays.
		gm.EndSpeedrun();
		Engine.Run(2f);
		Assert.Equal(0, Reset_GameManager.gameState);
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Assert.False(gm.speedrunUI.activeSelf);

		Reset_GameManager.gameState = 1;
		gm.LoadLevel(1);
		// No frame runs before this check: LoadLevel clears gameState at once, before any scene
		// change.
		Assert.Equal(0, Reset_GameManager.gameState);
	}
}
