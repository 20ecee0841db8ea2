/*
 * Persistent manager for level play, timing, results and pause. Awake keeps one instance across
 * scene loads, and SetupGameManager runs again whenever a scene unloads. That setup rebuilds level
 * data from the active scene's build index and switches the UI between main play and speedrun
 * modes. Border, player and camera events drive the flow: start line, then timer, then finish
 * line, then GetResults and the results screen. State shared through statics (gameState,
 * speedrunIndex, speedrunTime, timerStarted) survives level loads, which is how one speedrun spans
 * many scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BTRAchievment
{
	/// <summary>
	/// Compared against levelNumber (build index minus the offset), not the build index. Beating
	/// timeToBeat unlocks the achievement named after this entry's array position.
	/// </summary>
	public int levelIndex;
	public float timeToBeat = 1f;
}

public class Reset_GameManager : MonoBehaviour
{
	public static Reset_GameManager instance = null;

	// 0 - Main, 1 - Speedrun
	public static int gameState = 0;
	/// <summary>
	/// Counts levels entered in the current run. The start methods set it to 0, and each scene
	/// setup adds 1, so the first level reads 1.
	/// </summary>
	public static int speedrunIndex;
	public static int srSectionIndex;
	public static float speedrunTime;
	public static bool timerStarted;

	//Canvases
	public GameObject 			defaultUI;
	public GameObject			currentUI;
	public GameObject			resultsUI;
	public GameObject			speedrunUI;
	public GameObject			mobileUI;

	/// <summary>
	/// Build indices listed here block the Escape pause, as SetupGameManager sets pauseAllowed to
	/// false for them.
	/// </summary>
	public int[]				pauseAllowedOnLevels;
	bool						pauseAllowed;

	//Localization
	public Text pausedTextLN;
	public Text resultsTextLN;
	public LevelTags pausedLeveltags, resultsLevelTags;

	[Header ( "Time" )] 
	public float 				time;
	public float 				targetTime;
	/// <summary>
	/// Indexed by levelNumber, and read only while levelNumber is below levelsCount.
	/// </summary>
	public float[]				targetTimeArray;

	[Header ( "Keys" )]
	public int 					keys;
	public int					keysCount;

	[Header ( "Achievment" )]
	public BTRAchievment[] btrs;

	[Header ( "Speedrun" )] 
	public Text srIndexText;
	public Text srTimeText;
	public MenuItemHandler[] srMenuItems;
	public Image srbg;

	[Header ( "Level Number" )]
	public int levelsCount = 54;
	/// <summary>
	/// Build indices below this are not levels, so levelNumber = build index - 2.
	/// </summary>
	int levelsIndexOffset = 2;
	public int 					levelIndex;
	int 						progress;

	int sectionFirstIndex;
	int levelNumber;
	int sectionNumber;
	bool nextLevelLocked;
	/// <summary>
	/// While true, Escape is ignored and repeated finish-line crossings are dropped.
	/// </summary>
	bool wait;
	/// <summary>
	/// Set when Pause is triggered by the Escape key, so Escape on the results screen opens the
	/// pause menu instead of unpausing.
	/// </summary>
	bool byKey;
	string cLevelString;
	string cSectionString;

	[Header ( "Results UI" )]
	public Reset_ResultsUI		results;

	void OnEnable ()
	{
		// SetupGameManager runs on every scene unload, not on load.
		SceneManager.sceneUnloaded += SetupGameManager;
		BorderScript.onStart += StartLineCrossed;
		BorderScript.onFinish += FinishLineCrossed;
		PlayerScript.restart += Reset;
		CameraScript.left += LeftLimitCrossed;
		CameraScript.right += RightLimitCrossed;
	}

	void OnDisable()
	{
		SceneManager.sceneUnloaded -= SetupGameManager;
		BorderScript.onStart -= StartLineCrossed;
		BorderScript.onFinish -= FinishLineCrossed;
		PlayerScript.restart -= Reset;
		CameraScript.left -= LeftLimitCrossed;
		CameraScript.right -= RightLimitCrossed;
	}

	void Awake ()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		// The first scene never fires sceneUnloaded, so setup is called directly here.
		SetupGameManager(SceneManager.GetActiveScene());
	}

	void SetupGameManager(Scene s)
	{
		UIM.paused = false;
		wait = false;

		//Tablets, iPad, etc.
		if(IntroScript.tablet)
		{
			mobileUI.SetActive(true);
		}
		else
		{
			mobileUI.SetActive(false);
		}

		progress = PlayerPrefs.GetInt("Progress");
		// Reads the active scene rather than the unloaded scene s.
		levelIndex = SceneManager.GetActiveScene().buildIndex;
		MusicBox.instance.scene_index = levelIndex;
		MusicBox.instance.OnNewScene(s);

		Debug.Log("GM " + levelIndex);

		// Example: build index 13 gives levelNumber 11, sectionNumber floor(11/9)=1,
		// sectionFirstIndex 11, and level string 11-9+1=3, so the tag reads "2-3".
		levelNumber = levelIndex - levelsIndexOffset;
		// Progress stores the highest unlocked level number, so the next level is locked when
		// levelNumber+1 exceeds it.
		nextLevelLocked = levelNumber + 1 > progress;
		sectionNumber = Mathf.FloorToInt(levelNumber / 9f);
		sectionFirstIndex = sectionNumber * 9 + levelsIndexOffset;
		cLevelString = (levelNumber - sectionNumber * 9 + 1).ToString();
		cSectionString = (sectionNumber+1).ToString();

		pauseAllowed = true;

		for(int i = 0; i < pauseAllowedOnLevels.Length; i++)
		{
			if(levelIndex == pauseAllowedOnLevels[i])
			{
				pauseAllowed = false;
			}
		}

		RefreshTags();
		
		switch(gameState)
		{
		case 0: //Main
			time = 0;
			keys = 0;
			// Key total is counted from "Rhomb"-tagged objects present at setup time.
			keysCount = GameObject.FindGameObjectsWithTag("Rhomb").Length;

			if(levelNumber < levelsCount) //For last levels without TargetTime
			{
				targetTime = targetTimeArray[levelNumber];
			}
			
			speedrunUI.SetActive(false);
			for(int i = 0; i < srMenuItems.Length; i++)
			{
				if(i == 0) //Speedrun Menu Item
				{
					// The speedrun entry appears only once progress reaches the last level of this
					// level's section.
					if(Helper.LastSectionIndex(levelNumber) <= progress) //Unlocked
					{
						srMenuItems[0].menuItem.SetActive(true);
					}
					else //Locked
					{
						srMenuItems[0].menuItem.SetActive(false);
					}
				}
				else //Other items
				{
					// Main mode shows items whose active flag is false; speedrun mode below shows
					// those whose flag is true.
					srMenuItems[i].menuItem.SetActive(!srMenuItems[i].active);
				}
			}
		
			break;
		case 1: //Speedrun

			//First
			if(SteamManager.Initialized && MySteam.instance && speedrunIndex == 0)
			{
				MySteam.instance.Find("SpeedrunS" + srSectionIndex);
			}

			speedrunIndex++;
			// Section index 6 means the whole-game run of 54 levels; any other section has 9.
			srIndexText.text = speedrunIndex.ToString() + (srSectionIndex == 6 ? "/54" : "/9");

			speedrunUI.SetActive(true);

			for(int i = 0; i < srMenuItems.Length; i++)
			{
				srMenuItems[i].menuItem.SetActive(srMenuItems[i].active);
			}
			
			break;
		}
	}

	void RefreshTags()
	{
		string _lvlTag = cSectionString + "-" + cLevelString;
		// Flags are keyed by level number, the same keys GetResults writes.
		bool _targetReached = PlayerPrefs.GetInt("TargetTimeReached_l" + (levelIndex - levelsIndexOffset)) > 0;
		bool _allKeys = PlayerPrefs.GetInt("AllKeysCollected_l" + (levelIndex - levelsIndexOffset)) > 0;

		pausedLeveltags.Refresh(_lvlTag, _targetReached, _allKeys);
		resultsLevelTags.Refresh(_lvlTag, _targetReached, _allKeys);
	}

	void Reset() //Delegate from PlayerScript.restart
	{
		keys = 0;
		time = 0;
		// In a speedrun the section timer keeps running through player restarts.
		if(gameState == 0) timerStarted = false;
	}

	void GetResults()
	{
		bool[] _flaggs = new bool[4];

		switch(gameState)
		{
			case 0: //Main Game
				//Achievment_0
				if((levelIndex - levelsIndexOffset) == progress)
				{
					// Progress is capped at 53. Finishing level 53 grants "TheRunner" instead of
					// advancing.
					if(progress < 53)
					{
						progress++;
						Debug.Log("Current " + (levelIndex - levelsIndexOffset) + " / Last " + Helper.LastSectionIndex(levelIndex - levelsIndexOffset));
						// if the last level of the section
						if((levelIndex - levelsIndexOffset) == Helper.LastSectionIndex(levelIndex - levelsIndexOffset))
						{
							UIMessage.instance.Show(string.Format(Main.strings[42], System.Environment.NewLine, sectionNumber + 1), 4f);
						}
						PlayerPrefs.SetInt("Progress", progress);
					}
					else if(SteamManager.Initialized && MySteam.instance)
					{
						MySteam.SetAchievement("TheRunner");
					}
				}

				//Achievment_1
				for(int i = 0; i < btrs.Length; i++)
				{
					if(btrs[i].levelIndex == levelNumber && time < btrs[i].timeToBeat && SteamManager.Initialized && MySteam.instance)
					{
						string _achName = "BeatTheRecord" + i;
						MySteam.SetAchievement(_achName);
					}
				}

				//Best Time Stuff
				string _best = "Time" + levelNumber;
				string _timeString = Helper.FormatTime(time);
				string _ttString = Helper.FormatTime(targetTime);
				// An absent key reads as 0, which is treated below as having no record yet.
				float _bestBefore = PlayerPrefs.GetFloat(_best);
				string _beforeString = Helper.FormatTime(_bestBefore);

				bool _targetReached = time < targetTime;
				if (_targetReached)
				{
					string strFlag = "TargetTimeReached_l" + (levelIndex - levelsIndexOffset);
					PlayerPrefs.SetInt(strFlag, 1);
				}

				bool _keys = keys >= keysCount;
				if(_keys)
				{
					string strFlag = "AllKeysCollected_l" + (levelIndex - levelsIndexOffset);
					PlayerPrefs.SetInt(strFlag, 1);
				}

				bool _new = time < _bestBefore || _bestBefore == 0;

				if (_new)
				{
					PlayerPrefs.SetFloat(_best, time);
				}

				string _keysCount = string.Format("{0}/{1}", keys, keysCount);

				string[] _texts = {_timeString, _ttString, _beforeString, _keysCount};

				// Flag order pairs with _texts: new best, unused, target reached, all keys.
				_flaggs[0] = _new;
				_flaggs[1] = false;
				_flaggs[2] = _targetReached;
				_flaggs[3] = _keys;
				results.UpdateInfo(_texts, _flaggs);

				DataManager.Save();
				break;
			case 1: //Speedrun
				string _timeString1 = Helper.FormatTime(speedrunTime);
				string _best1 = "Speedrun" + srSectionIndex;
				float _bestBefore1 = PlayerPrefs.GetFloat(_best1);

				string _speedrunResultsText = Helper.FormatTime(_bestBefore1);

				bool _new1 = false;

				// Any time is saved on a first attempt. _new1 marks only a beaten earlier record.
				if(_bestBefore1 == 0 || speedrunTime < _bestBefore1)
				{
					PlayerPrefs.SetFloat(_best1, speedrunTime);
					if(_bestBefore1 != 0)
					{
						_new1 = true;
					}
					else if(sectionNumber == 0)
					{
						//Section 1 for first time
						if(SteamManager.Initialized && MySteam.instance)
						{
							MySteam.SetAchievement("TheFirstStep");
						}
					}

					if(SteamManager.Initialized && MySteam.instance)
					{
						// Sent in whole milliseconds, e.g. 12.3456 s becomes 12346.
						int _sendTime = Mathf.RoundToInt(speedrunTime * 1000);
						MySteam.instance.NewSectionSpeedrunRecord(_sendTime);
					}
				}

				//Flags
				_flaggs[0] = _new1;
				_flaggs[1] = false;
				_flaggs[2] = false;
				_flaggs[3] = false;

				results.SetSpeedrunResults(_timeString1, _speedrunResultsText, _new1, sectionNumber + 1, _flaggs);

				// Results follow the run's last level, so play returns to main mode.
				gameState = 0; //last level
				DataManager.Save();
				break;
		}
	}

	void LeftLimitCrossed()
	{
		// Leaving left reloads the same level, which is not a new level of the run.
		if(gameState == 1) speedrunIndex--;
	}

	void RightLimitCrossed()
	{

	}

	void StartLineCrossed()
	{
		switch(gameState)
		{
			case 0: //Main
				time = 0;
				keys = 0; 

				timerStarted = true;
				break;
			case 1: //Speedrun
				if(speedrunIndex == 1) //Waiting first cross
				{
					timerStarted = true;
				}
				break;
		}
	}

	void FinishLineCrossed()
	{
		if(wait) return; //mulitple cross

		wait = true;

		switch(gameState)
		{
			case 0: //Main
				timerStarted = false;
				StartCoroutine(ShowResultsWithDelay());
				break;
			case 1: //Speedrun
				// Earlier finish lines in a run leave wait true, which also blocks Escape until
				// the next scene setup clears it.
				if(speedrunIndex >= (srSectionIndex == 6 ? 54 : 9))
				{
					timerStarted = false;
					StartCoroutine(ShowResultsWithDelay());
				}
				break;
		}
	}

	IEnumerator ShowResultsWithDelay()
	{
		// Results are computed before the slow-motion, while time is still final because
		// timerStarted was cleared first.
		GetResults();

		CameraScript.shakeMgt += 2;
		CameraScript.time_warp = 1;
		Time.timeScale = 0.1f;

		// WaitForSeconds uses scaled time, so at timeScale 0.1 this lasts about 0.5 real seconds.
		yield return new WaitForSeconds(0.05f);

		// Waits out a pause that is already open before taking over the paused state for the
		// results screen.
		while(UIM.paused)
		{
			yield return null;
		}

		UIM.paused = true;
		//Hide if tablet view
		if(IntroScript.tablet)
		{
			mobileUI.SetActive(false);
		}
		currentUI = resultsUI;
		resultsUI.SetActive(true);

		MusicBox.instance.a.pitch = 0.75f;
		SoundManager.PlaySound(6);
		CameraScript.time_warp = 0;

		// The game stays almost frozen behind the results. wait is cleared so Escape works again.
		Time.timeScale = 0.01f;
		wait = false;
	}
		
	public void StartSpeedrunOverride()
	{
		wait = true;;
		gameState = 1;
		timerStarted = false;
		speedrunIndex = 0;
		speedrunTime = 0;
		// speedrunIndex 0 becomes 1 when the loaded scene is set up, which StartLineCrossed needs
		// to start the timer.
		srSectionIndex = Helper.SectionIndex(levelNumber);
		LoadLevel(sectionFirstIndex);
	}

	public void RestartSpeedrun()
	{
		wait = true;;
		gameState = 1;
		timerStarted = false;
		speedrunIndex = 0;
		speedrunTime = 0;
		// The full game (section index 6) starts again from the first level.
		LoadLevel(srSectionIndex == 6 ? levelsIndexOffset : sectionFirstIndex);
	}

	public void EndSpeedrun()
	{
		wait = true;
		gameState = 0;
		LoadLevel(levelIndex); //prev level
	}

	public void Restart()
	{
		PlayerScript.instance.InstaRestart();
		Pause(false);
	}

	public void LoadLevel(int levelToLoad)
	{
		Pause(false);
		if(levelToLoad == -1) //curr level
			levelToLoad = levelIndex;
		
		// Build indices 0 and 1 are below the level offset, so loading them always leaves speedrun
		// mode.
		if(levelToLoad <= 1) //ForMenu
		{
			gameState = 0;
		}
		StartCoroutine(CoLoadLevel(levelToLoad));
	}

	public IEnumerator CoLoadLevel(int levelIndex)
	{
		wait = true;
		// The level index is handed to the camera fade. wait stays true so input is ignored during
		// the transition.
		yield return StartCoroutine(CameraScript.instance.Fade_Out(levelIndex));
	}

	public void Pause(bool on)
	{
		//Ignore if dead and inactive
		if(!UIM.paused && PlayerScript.dead) return;
		Debug.Log(currentUI);
		//Get from results
		if(byKey && currentUI == resultsUI)
		{
			currentUI.SetActive(false);
			currentUI = defaultUI;
			currentUI.SetActive(true);
			byKey = false;
			return;
		}
		byKey = false;

		// Repeated calls with the current state do nothing, so the camera and time scale changes
		// apply once per toggle.
		if(UIM.paused != on)
		{
			UIM.paused = on;

			//Show if tablet view
			if(IntroScript.tablet)
			{
				mobileUI.SetActive(!on);
			}

			if(on)
			{
				CameraScript.cFar *= 1.5f;
				CameraScript.shakeMgt = 6;
				Time.timeScale = 0.1f;
				MusicBox.instance.a.pitch = 0.75f;

				SoundManager.PlaySound(6);

				currentUI = defaultUI;
				currentUI.SetActive(true);
			}
			else
			{
				CameraScript.cFar *= 0.5f;
				Time.timeScale = 1f;
				currentUI.SetActive(false);
				currentUI = defaultUI;
			}
		}
	}

	/// <summary>
	/// Debug keys, polled every frame: F1 toggles god mode, F2 puts the player 2 units before the
	/// finish, F3 unlocks all levels, and F4 wipes saved data and reloads.
	/// </summary>
	void Codes()
	{
		if(Input.GetKeyDown(KeyCode.F1)) //God mod
			PlayerScript.GOD_MODE = !PlayerScript.GOD_MODE;

		if(Input.GetKeyDown(KeyCode.F2)) //Skip level
			PlayerScript.instance.t.position = LevelSetup.instance.finish_b - Vector3.right * 2f;

		if(Input.GetKeyDown(KeyCode.F3)) //Unlock all
		{
			PlayerPrefs.SetInt("Progress", 53);
			DataManager.Save();
		}

		if(Input.GetKeyDown(KeyCode.F4))	//Reset new game
		{
			Debug.Log("Reset Progress");

			//TotalReset
			PlayerPrefs.DeleteAll();
			//Required
			PlayerPrefs.SetFloat ( "MusicVolume", 0.5f );
			PlayerPrefs.SetFloat ( "GlobalVolume", 0.5f );
			PlayerPrefs.SetInt ( "Quality", 2 );
			PlayerPrefs.SetFloat ( "Glitch", 1 );
			//Steam
			if(MySteam.instance)
			{
				MySteam.ResetAllStats();
			}

			DataManager.Save();

			LoadLevel(2); //will reset game cause menu! Save before that
		}
	}

	void Update ()
	{
		Codes();
		switch(gameState)
		{
		case 0: //Main
			//timer & speedrun
			if(timerStarted)
			{
				// Unscaled time keeps the timer true while pause or results slow motion changes
				// timeScale.
				time += Time.unscaledDeltaTime;
			}
			break;
		
		case 1: //Speedrun
			if(timerStarted)
			{
				speedrunTime += Time.unscaledDeltaTime;
			}

			string _timeString = Helper.FormatTime(speedrunTime);
			// Text is assigned only when the formatted value changes.
			if(srTimeText.text != _timeString)
			{
				srTimeText.text = _timeString;
			}

			if(PlayerScript.GOD_MODE)
			{
				// In a speedrun the background drifts to red while god mode is on, otherwise to
				// dark grey.
				srbg.color = Color.Lerp(srbg.color, Color.red, Time.unscaledDeltaTime);
			}
			else
			{
				srbg.color = Color.Lerp(srbg.color, Color.grey * 0.25f, Time.unscaledDeltaTime);
			}

			break;
		}

		//pause

		//by key (from results self)
		if(!wait && pauseAllowed
			&& Input.GetButtonDown("Escape"))
		{
			byKey = true;
			Pause(!UIM.paused);
		}
	}
}
