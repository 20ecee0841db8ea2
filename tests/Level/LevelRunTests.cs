/*
 * Checks the results panel and the saved progress after a run of the example level. Program.Main
 * plays a whole example run. Run rebuilds the level at a chosen build index with a 20 s target and
 * moves the player by setting its position, then returns the results panel. The tests read the
 * panel texts and the PlayerPrefs keys ending in level number 0, across runs made one after
 * another.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelRunTests : GameTest
{
	[Fact]
	public void ExampleRunShowsResultsAndSavesProgress()
	{
		// Exit code 0 is taken as a finished run.
		Assert.Equal(0, Program.Main());
		Reset_ResultsUI results = Reset_GameManager.instance.results;
		Assert.Equal("1/1", results.keysText.text);
		Assert.Equal("20:000", results.targetTimeText.text);
		Assert.Equal(1, PlayerPrefs.GetInt("Progress"));
		Assert.True(PlayerPrefs.GetFloat("Time0") > 0f);
		Assert.Equal(1, PlayerPrefs.GetInt("TargetTimeReached_l0"));
		Assert.Equal(1, PlayerPrefs.GetInt("AllKeysCollected_l0"));
	}

	/// <summary>
	/// A new start of the example level at a build index (a level of the first section, target time 20):
	/// the player is put on the start line, on the key if asked, waits, then is put on the finish line.
	/// </summary>
	static Reset_ResultsUI Run(float seconds, bool key, int index = LevelScene.Index)
	{
		Engine.Reset();
		SceneManager.AddScene(index, "Level", () =>
		{
			LevelScene.Build();
			// Every entry is 20, so whichever entry this level reads, its target time is 20 s.
			Object.FindObjectOfType<Reset_GameManager>().targetTimeArray = new float[] { 20f, 20f, 20f, 20f, 20f, 20f, 20f, 20f, 20f };
		});
		Load(index, 0.5f);
		PlayerScript p = PlayerScript.instance;
		p.t.position = new Vector3(3f, 0.5f, 0f);
		Engine.Run(0.1f);
		if (key) p.t.position = new Vector3(10f, 0.5f, 0f);
		Engine.Run(seconds);
		p.t.position = new Vector3(31f, 0.5f, 0f);
		Engine.Run(2f);
		Assert.False(Reset_GameManager.timerStarted);
		return Reset_GameManager.instance.results;
	}

	[Fact]
	public void BestTimeIsKeptOnlyWhenBetterAndTheFlagsFollowTheRun()
	{
		// 21 s is over the 20 s target and no key is taken, so both flags stay 0 and there is no
		// earlier best yet.
		Reset_ResultsUI results = Run(21f, false);
		float first = PlayerPrefs.GetFloat("Time0");
		Assert.InRange(first, 21f, 21.5f);
		Assert.Equal(Helper.FormatTime(first), results.timeText.text);
		Assert.Equal("0:000", results.bestText.text);
		Assert.Equal("0/1", results.keysText.text);
		Assert.Equal(0, PlayerPrefs.GetInt("TargetTimeReached_l0"));
		Assert.Equal(0, PlayerPrefs.GetInt("AllKeysCollected_l0"));
		Assert.Contains("\"p\":1", File.ReadAllText(Path.Combine(saveFolder, "SD.dat")));

		// 22 s is slower than the first run, so the stored best is kept; taking the key sets only
		// the keys flag.
		results = Run(22f, true);
		Assert.Equal(first, PlayerPrefs.GetFloat("Time0"));
		Assert.Equal(Helper.FormatTime(first), results.bestText.text);
		Assert.Equal("1/1", results.keysText.text);
		Assert.Equal(1, PlayerPrefs.GetInt("AllKeysCollected_l0"));
		Assert.Equal(0, PlayerPrefs.GetInt("TargetTimeReached_l0"));

		// 10 s beats both the best and the target. The keys flag stays 1 from the run before,
		// though this run skipped the key.
		results = Run(10f, false);
		Assert.InRange(PlayerPrefs.GetFloat("Time0"), 10f, 10.5f);
		Assert.Equal(1, PlayerPrefs.GetInt("TargetTimeReached_l0"));
		Assert.Equal(1, PlayerPrefs.GetInt("AllKeysCollected_l0"));
		Assert.Equal(1, PlayerPrefs.GetInt("Progress"));
		Assert.True(results.tags.objTarget.activeSelf && results.tags.objKeys.activeSelf);
	}

	[Fact]
	public void ProgressAdvancesOnlyFromTheLastLevelReachedAndASectionsLastLevelSaysSo()
	{
		PlayerPrefs.SetInt("Progress", 8);
		// With Progress at 8, finishing the level at build index 10 raises it to 9 and shows the
		// section message at full alpha.
		Run(5f, true, 10);
		Assert.Equal(9, PlayerPrefs.GetInt("Progress"));
		Assert.Equal("SECTION 1 COMPLETE!" + System.Environment.NewLine + "SPEEDRUN UNLOCKED", UIMessage.instance.msgText.text);
		Assert.Equal(1f, UIMessage.instance.cg.alpha);

		// A second run, of a different level, leaves Progress at 9 and shows no message.
		Run(5f, true);
		Assert.Equal(9, PlayerPrefs.GetInt("Progress"));
		Assert.Equal(0f, UIMessage.instance.cg.alpha);
	}
}
