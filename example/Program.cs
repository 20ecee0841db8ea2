using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays the Unity player's part on the engine stand-in. It adds the level scene, loads
/// it and plays it with input: run right over the start line, take the key, stop and shoot the
/// block, run on over the finish line. Then it prints what the results screen shows.
/// </summary>
public static class Program
{
	public static int Main()
	{
		if (Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") == null)
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "example-save"));
		Engine.Reset();
		LevelScene.Add();
		SceneManager.LoadScene(LevelScene.Index);
		Engine.Run(1f);

		PlayerScript player = PlayerScript.instance;
		Input.SetAxis("Horizontal", 1f);
		while (player.t.position.x < 16f) Engine.Frame();
		Input.SetAxis("Horizontal", 0f);
		Engine.Run(0.5f);
		Input.SetButton("Action", true);
		Engine.Frame();
		Input.SetButton("Action", false);
		Engine.Run(0.5f);
		Input.SetAxis("Horizontal", 1f);
		for (int i = 0; i < 600 && Reset_GameManager.timerStarted; i++) Engine.Frame();
		Input.SetAxis("Horizontal", 0f);
		Engine.Run(1f);

		Reset_ResultsUI results = Reset_GameManager.instance.results;
		Console.WriteLine("Results shown: " + results.gameObject.activeInHierarchy);
		Console.WriteLine("Time:   " + results.timeText.text);
		Console.WriteLine("Target: " + results.targetTimeText.text);
		Console.WriteLine("Best:   " + results.bestText.text);
		Console.WriteLine("Keys:   " + results.keysText.text);
		Console.WriteLine("Saved progress: " + PlayerPrefs.GetInt("Progress") + ", best time of level 1: " + PlayerPrefs.GetFloat("Time0").ToString("0.000"));
		Console.WriteLine("SD.dat: " + File.ReadAllText(Path.Combine(Application.persistentDataPath, "SD.dat")).Substring(0, 40) + "...");
		return results.gameObject.activeInHierarchy ? 0 : 1;
	}
}
