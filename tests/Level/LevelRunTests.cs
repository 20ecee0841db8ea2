using UnityEngine;
using Xunit;

public class LevelRunTests : GameTest
{
	[Fact]
	public void ExampleRunShowsResultsAndSavesProgress()
	{
		Assert.Equal(0, Program.Main());
		Reset_ResultsUI results = Reset_GameManager.instance.results;
		Assert.Equal("1/1", results.keysText.text);
		Assert.Equal("20:000", results.targetTimeText.text);
		Assert.Equal(1, PlayerPrefs.GetInt("Progress"));
		Assert.True(PlayerPrefs.GetFloat("Time0") > 0f);
		Assert.Equal(1, PlayerPrefs.GetInt("TargetTimeReached_l0"));
		Assert.Equal(1, PlayerPrefs.GetInt("AllKeysCollected_l0"));
	}
}
