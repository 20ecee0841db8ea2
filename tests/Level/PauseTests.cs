/*
 * Drives a level through Escape presses and pause-menu calls, checking UIM.paused, timerStarted,
 * timeScale and the active UI objects after each step. Each test registers scenes by build index
 * and loads one. It then alternates input with Engine frames before asserting, so every check
 * reads the state after a fixed stretch of simulated time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class PauseTests : GameTest
{
	static void AddLoadingAndTitle()
	{
		// Scene 0 gets a LoadingScreenManager whose icon is an Image on its own object, and scene
		// 1 a bare title object, so LoadLevel(1) below has a title scene to land on.
		SceneManager.AddScene(0, "Loading", () => LevelScene.Obj("Loading").AddComponent<LoadingScreenManager>().loadingIcon = LevelScene.Obj("Icon").AddComponent<Image>());
		SceneManager.AddScene(1, "Title", () => LevelScene.Obj("Title"));
	}

	[Fact]
	public void EscapePausesAndResumesThenRestartAndLoadLevel()
	{
		AddLevel(2, 30f, 60f); AddLevel(3, 30f, 60f); AddLoadingAndTitle();
		Load(2, 1f);
		Reset_GameManager gm = Reset_GameManager.instance;
		PlayerScript player = PlayerScript.instance;
		Input.SetAxis("Horizontal", 1f);
		while (!Reset_GameManager.timerStarted) Engine.Frame();
		// Moving right until the timer starts, then 0.2 s more, takes the player away from x = 0,
		// so the restart check below has something to undo.
		Engine.Run(0.2f);
		Input.SetAxis("Horizontal", 0f);

		Press("Escape");
		Assert.True(UIM.paused);
		Assert.True(gm.defaultUI.activeSelf);
		Assert.True(Time.timeScale < 0.11f);
		Press("Escape");
		Assert.False(UIM.paused);
		Assert.False(gm.defaultUI.activeSelf);

		Press("Escape");
		gm.Restart(); // as the pause menu's items call it
		Engine.Run(0.5f);
		Assert.False(UIM.paused);
		Assert.False(gm.defaultUI.activeSelf);
		Assert.False(Reset_GameManager.timerStarted);
		// Precision 1 means the restart must bring the player back to within about 0.05 of x = 0.
		Assert.Equal(0f, player.t.position.x, 1);

		Press("Escape");
		gm.LoadLevel(3);
		Engine.Run(3f);
		Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal(3, gm.levelIndex);
		// The manager object survives the level load; loading the title below is what destroys it.
		Assert.Same(gm, Reset_GameManager.instance);

		gm.LoadLevel(1);
		Engine.Run(3f);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Assert.False(Reset_GameManager.instance);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void PauseIsRefusedWhileDeadAndOnLevelsListedWithoutPause()
	{
		AddLevel(2, 30f, 60f); AddLevel(3, 30f, 60f);
		Load(2, 1f);
		Reset_GameManager gm = Reset_GameManager.instance;
		PlayerScript.instance.Die();
		Press("Escape");
		Assert.False(UIM.paused);
		// Listing level 3 here is what keeps Escape from pausing there, even though the load has
		// brought the player back to life.
		gm.pauseAllowedOnLevels = new[] { 3 };
		gm.LoadLevel(3);
		Engine.Run(2f);
		Assert.Equal(3, gm.levelIndex);
		Assert.False(PlayerScript.dead);
		Press("Escape");
		Assert.False(UIM.paused);
		Assert.False(gm.defaultUI.activeSelf);
	}

	[Fact]
	public void EscapeWaitsForTheResultsThenSwitchesThemToThePauseMenu()
	{
		AddLevel(2, 30f, 60f);
		Load(2, 1f);
		Reset_GameManager gm = Reset_GameManager.instance;
		Input.SetAxis("Horizontal", 1f);
		while (!Reset_GameManager.timerStarted) Engine.Frame();
		while (Reset_GameManager.timerStarted) Engine.Frame();
		Input.SetAxis("Horizontal", 0f);
		// An Escape pressed right after the finish, before the results appear, opens nothing.
		Press("Escape");
		Assert.False(gm.defaultUI.activeSelf);
		Engine.Run(1f);
		Assert.True(gm.resultsUI.activeSelf);
		// Once the results are up, Escape swaps them for the pause menu.
		Press("Escape");
		Assert.True(UIM.paused);
		Assert.False(gm.resultsUI.activeSelf);
		Assert.True(gm.defaultUI.activeSelf);
		Press("Escape");
		Assert.False(UIM.paused);
		Assert.False(gm.defaultUI.activeSelf);
		// After 0.5 s of unpaused time, timeScale reads exactly 1 again.
		Engine.Run(0.5f);
		Assert.Equal(1f, Time.timeScale);
	}
}
