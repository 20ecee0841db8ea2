using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class SpeedrunTests : GameTest
{
	// Levels 2..n+1: floor, start line at 2, finish at 12, right limit at 20. The first one loaded
	// brings the managers and the game manager that lives on across levels.
	static void AddLevels(int count)
	{
		for (int i = 2; i < 2 + count; i++)
			SceneManager.AddScene(i, "Level" + i, () =>
			{
				if (!Reset_GameManager.instance) { LevelScene.Managers(); LevelScene.GameManagerAndUI(new float[54]); }
				else
				{
					MusicBox m = LevelScene.Obj("MusicBox").AddComponent<MusicBox>();
					m.a = m.gameObject.AddComponent<AudioSource>();
					m.gameObject.AddComponent<AudioLowPassFilter>();
					m.music = LevelScene.Clips("Track", 4, 120f);
				}
				LevelScene.Box("Floor", 10f, -0.5f, 80f, 1f);
				LevelScene.Setup(new Vector3(0f, 0.5f, 0f), 2f, 12f, new Vector2(-15f, -10f), new Vector2(20f, 60f));
				LevelScene.Player(0f, 0.5f);
			});
	}

	// Runs right until the next level is in (or the results show) and returns its build index.
	static int RunOn()
	{
		int from = SceneManager.GetActiveScene().buildIndex;
		Input.SetAxis("Horizontal", 1f);
		for (int i = 0; i < 1200 && SceneManager.GetActiveScene().buildIndex == from && !Reset_GameManager.instance.resultsUI.activeSelf; i++) Engine.Frame();
		Input.SetAxis("Horizontal", 0f);
		Engine.Run(0.3f);
		return SceneManager.GetActiveScene().buildIndex;
	}

	[Fact]
	public void SectionRunCountsNineLevelsOnOneClockAndKeepsTheRecord()
	{
		PlayerPrefs.SetInt("Progress", 8);
		AddLevels(9);
		Load(5, 1f);
		Reset_GameManager gm = Reset_GameManager.instance;
		Press("Escape");
		Assert.True(gm.srMenuItems[0].menuItem.activeSelf);
		gm.StartSpeedrunOverride();
		Engine.Run(2f);
		System.Console.WriteLine(SceneManager.GetActiveScene().buildIndex + " " + gm.srIndexText.text + " " + Reset_GameManager.speedrunTime + " " + string.Join("|", Debug.errors));
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal("1/9", gm.srIndexText.text);
		Assert.True(gm.speedrunUI.activeSelf);
		for (int level = 3; level <= 10; level++)
		{
			float before = Reset_GameManager.speedrunTime;
			Assert.Equal(level, RunOn());
			System.Console.WriteLine(level + " " + gm.srIndexText.text + " " + Reset_GameManager.speedrunTime);
			Assert.Equal((level - 1) + "/9", gm.srIndexText.text);
			Assert.True(Reset_GameManager.speedrunTime > before);
		}
		RunOn();
		Engine.Run(1f);
		System.Console.WriteLine(gm.results.timeText.text + " " + gm.results.srLabelText.text + " " + PlayerPrefs.GetFloat("Speedrun0") + " " + string.Join("|", Debug.errors));
		Assert.True(gm.resultsUI.activeSelf);
		Assert.Equal(Helper.FormatTime(Reset_GameManager.speedrunTime), gm.results.timeText.text);
		Assert.Equal(Reset_GameManager.speedrunTime, PlayerPrefs.GetFloat("Speedrun0"));
		Assert.Equal(0, Reset_GameManager.gameState);
		Assert.Empty(Debug.errors);
	}
}
