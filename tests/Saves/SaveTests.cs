/*
 * Tests check that saved progress is mirrored into SD.dat under Application.persistentDataPath,
 * that it is restored from that file when PlayerPrefs are empty, that F3 unlocks and F4 wipes, and
 * that a cut-off or empty SD.dat leaves the stored PlayerPrefs unchanged.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	static string SD => Path.Combine(Application.persistentDataPath, "SD.dat");

	[Fact]
	public void SavesSurviveInSDDatAndTheCheatKeysUnlockAndWipe()
	{
		LevelScene.Add();
		Load(LevelScene.Index);
		PlayerPrefs.SetFloat("Time53", 7.5f);
		PlayerPrefs.SetInt("Rhombs53", 2);
		PlayerPrefs.SetFloat("Speedrun5", 300f);
		// F3 sets Progress to 53.
		Press(KeyCode.F3);
		Assert.Equal(53, PlayerPrefs.GetInt("Progress"));

		// A new start with the PlayerPrefs lost: a first run that finds SD.dat.
		PlayerPrefs.DeleteAll();
		Engine.Reset();
		LevelScene.Add();
		Load(LevelScene.Index);
		Assert.Equal(53, PlayerPrefs.GetInt("Progress"));
		Assert.Equal(7.5f, PlayerPrefs.GetFloat("Time53"));
		Assert.Equal(2, PlayerPrefs.GetInt("Rhombs53"));
		Assert.Equal(300f, PlayerPrefs.GetFloat("Speedrun5"));
		// Settings are also filled with defaults on this fresh start.
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume"));
		Assert.Equal(2, PlayerPrefs.GetInt("Quality"));

		PlayerPrefs.SetInt("Language", 1);
		Press(KeyCode.F4);
		Assert.False(PlayerPrefs.HasKey("Progress") || PlayerPrefs.HasKey("Language"));
		Assert.Equal(1f, PlayerPrefs.GetFloat("Glitch"));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("GlobalVolume"));
		string saved = File.ReadAllText(SD);
		// After F4 the file is rewritten as JSON starting at progress 0, and the speedrun time 300
		// is gone.
		Assert.StartsWith("{\"p\":0,", saved);
		Assert.DoesNotContain("300", saved);
	}

	[Fact]
	public void BrokenOrPartialSaveLeavesThePrefs()
	{
		PlayerPrefs.SetInt("Progress", 7);
		PlayerPrefs.SetFloat("MusicVolume", 0.9f);
		// Cut off in the middle of a write, or created and not yet written.
		foreach (string broken in new[] { "{\"p\":9,\"t\":[1.5,2.0", "" })
		{
			File.WriteAllText(SD, broken);
			// A fresh GlobalGameManager on each pass reads the broken file when it wakes.
			LevelScene.Obj("GlobalGameManager").AddComponent<GlobalGameManager>();
			Assert.Equal(7, PlayerPrefs.GetInt("Progress"));
			Assert.Equal(0.9f, PlayerPrefs.GetFloat("MusicVolume"));
		}
	}
}
