/*
 * Tracks a level's run time, rhomb count, unlock progress and nine-level speedrun totals in
 * statics, which persist across scene loads. Update detects completion when timerStarted switches
 * from true to false, comparing it against the mirror temp_timerStarted. That change either
 * advances progress and saves records to PlayerPrefs through UpdateResultsLabels or, in speedrun
 * mode, adds the level time to the running total. Reset is hooked to PlayerScript.restart while
 * the component is enabled and clears the run, so no completion fires.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
	
	public static bool timerStarted;
	public static bool speedrunMode;
	public static float levelTime;
	public static float speedrunTime;
	public static int progress;
	public static int rhombsCount;
	public static int speedrunIndex;
	public static int sectionIndex;
	public static int srSectionIndex;

	/// <summary>
	/// Last seen value of timerStarted, used to react once per change.
	/// </summary>
	private bool temp_timerStarted;
	private int rhombsMax;
	public Text timeLabel, bestTimeLabel, rhombLabel, speedrunLabel;
	// Индекс лeвела
	private int levelIndex;
	private string base_speedrunText;
	public AchievnentCard[] achs;

	void OnEnable(){
		PlayerScript.restart += Reset;
	}
	
	void OnDisable(){
		PlayerScript.restart -= Reset;
	}
	
	void Reset(){
		
		timerStarted = false;
		// Syncing the mirror here keeps Update from treating the reset as a finished level.
		temp_timerStarted = timerStarted;
		levelTime = 0;
		rhombsCount = 0;
		if (speedrunMode) {
			speedrunLabel.text = base_speedrunText + FormatTime (speedrunTime);
		}
		
	}

	// Use this for initialization
	void Start () {
		
		// Logic set
		levelIndex = SceneManager.GetActiveScene ().buildIndex - 2;

		// Setting indexes for section
		sectionIndex = Mathf.FloorToInt(levelIndex / 9);

		// Setting header for speedrun
		if (levelIndex < 9) {
			speedrunLabel.text = Main.strings [17] + (levelIndex + 1).ToString ();
		} else {
			speedrunLabel.text = Main.strings [17] + (levelIndex + 1).ToString ();
		}

		if (progress == levelIndex && IntroScript.twitchRun) {
		}

		// Timer logic
		timerStarted = false;
		levelTime = 0;
		rhombsCount = 0;

		// Logic for speedrun
		if (speedrunMode) {
			// StartSpeedrun sets speedrunIndex to 10; the first level's Start sees that, zeroes
			// the total and drops the index to 9, so the header reads 1/9, computed as 10 − 9.
			if (speedrunIndex == 10) {
				speedrunTime = 0;
				speedrunIndex--;
			}
			// For section 0 with speedrunIndex 7, the header ends in "1 3/9" and a new line,
			// inside a size-18 rich-text tag.
			base_speedrunText = "<size=18>" + Main.strings [18] + (sectionIndex + 1).ToString () + " " + (10 - speedrunIndex).ToString () + "/9\n</size>";
			speedrunLabel.text = base_speedrunText + FormatTime (speedrunTime);

		} else {
			speedrunLabel.color = Color.clear;
		}

		// Rhombs logic
		rhombsMax = GameObject.FindGameObjectsWithTag ("Rhomb").Length;

	}
	
	string FormatTime (float time) {

		return Helper.FormatTime (time);
	}
	
	public void StartSpeedrun(){
		speedrunMode = true;
		srSectionIndex = sectionIndex;
		speedrunIndex = 10;
	}
	
	public void StopSpeedrun(){
		speedrunMode = false;
		srSectionIndex = sectionIndex;
		speedrunIndex = 0;
	}
	
	void UpdateResultsLabels () {

		if (! speedrunMode) {
			
			// Update record
			string key_level_time = "Time" + levelIndex;
			// Keys are per level, e.g. Time4 and Rhombs4 for levelIndex 4.
			string key_level_rhombs = "Rhombs" + levelIndex;
			// GetFloat returns 0 for a missing key, so 0 means no record yet and any time beats
			// it.
			float bestTime = PlayerPrefs.GetFloat (key_level_time);

			if (bestTime > levelTime || bestTime == 0) {
				PlayerPrefs.SetFloat (key_level_time, levelTime);
				if (bestTime == 0) {
					bestTimeLabel.text = Main.strings [21].ToUpper();
				} else {
					bestTimeLabel.text = Main.strings [31].ToUpper();
				}
			} else {
				bestTimeLabel.text = Main.strings[30].ToUpper() + " " + FormatTime (bestTime);
			}

			timeLabel.text = FormatTime (levelTime);

			string rLabel;
			if (rhombsCount == rhombsMax) {
				rLabel = Main.strings [47].ToUpper() + "\n" + Main.strings[22].ToUpper();

				if (PlayerPrefs.GetInt (key_level_rhombs) != 1) {
					PlayerPrefs.SetInt (key_level_rhombs, 1);
				}

			} else {
				rLabel = Main.strings[20].ToUpper() + "\n" + rhombsCount + "/" + rhombsMax;
			}
			rhombLabel.text = rLabel;
			
			// Achievements
			if (achs.Length > 0) {
				for (int i = 0; i < achs.Length; i++) {
					// Cards hold a 1-based level number, hence the + 1; a time below the card's
					// record is only logged.
					if (achs[i].levelIndex == levelIndex + 1) {
						if (achs[i].record > levelTime) {
							string key = "BeatTheRecord" + (levelIndex+1).ToString();
							Debug.Log ("--- " + key + " " + achs[i].record + "/" + levelTime);

						}
					}
				}
			}


		} else {

			// SPEEDRUN results
			string key_sr = "Speedrun" + sectionIndex;
			float bestTime = PlayerPrefs.GetFloat (key_sr);
			Debug.Log (key_sr);

			if (bestTime > speedrunTime || bestTime == 0) {
				Debug.Log (key_sr + " " + speedrunTime);
				PlayerPrefs.SetFloat (key_sr, speedrunTime);

				if (bestTime == 0) {
					bestTimeLabel.text = Main.strings[21].ToUpper();
				} else {
					bestTimeLabel.text = Main.strings[31].ToUpper();
				}

			} else {
				bestTimeLabel.text = Main.strings[30].ToUpper() + " " + FormatTime (bestTime);
			}

			if (sectionIndex == 5 && speedrunTime < 100) {
			}

			timeLabel.text = FormatTime (speedrunTime);
			rhombLabel.text = Main.strings [18] + (srSectionIndex + 1);
			speedrunLabel.text = "";

			// A completed speedrun ends speedrun mode, just as StopSpeedrun does.
			speedrunMode = false;
			srSectionIndex = sectionIndex;
			speedrunIndex = 0;

		}
	}
	
	void UpdateSpeedrunLabel () {
		// Shows the finished levels' total plus the running level time, assigning the text only
		// when it changes.
		string label = base_speedrunText + FormatTime (speedrunTime + levelTime);
		if (speedrunLabel.text != label) {
			speedrunLabel.text = label;
		}
	}

	/// <summary>
	/// Keyboard shortcuts checked every frame; F1 toggles PlayerScript.GOD_MODE.
	/// </summary>
	void Codes () {

		if (Input.GetKeyDown (KeyCode.F1)) {
			PlayerScript.GOD_MODE = !PlayerScript.GOD_MODE;
		}
		if (Input.GetKeyDown (KeyCode.F2)) {
			// Teleport to last collider
			CameraScript.player.position = GameObject.Find("Border (1)").transform.position + new Vector3(-1, 1);
		}
		if (Input.GetKeyDown (KeyCode.F3)) {
			// Unlock all
			progress = 53;
			PlayerPrefs.SetInt ("Progress", progress);
		}
		if (Input.GetKeyDown (KeyCode.F4)) {
			// Erase data
			PlayerPrefs.DeleteAll();
		}
		if (Input.GetKeyDown (KeyCode.F5)) {
			// Load scene
			SceneManager.LoadScene(56);
		}

	}
	
	// Update is called once per frame
	void Update () {

		Codes ();

		// Acts once per change of timerStarted; only the change to false, meaning a finished
		// level, has effects.
		if (temp_timerStarted != timerStarted) {

			temp_timerStarted = timerStarted;
			if (!temp_timerStarted) {

				if (!speedrunMode) {

					// Progress
					if (progress == levelIndex) {
						// Progress advances only when the furthest unlocked level is finished, so
						// replaying earlier levels leaves it unchanged.
						progress ++;
						
						if (IntroScript.twitchRun) {
						}
						if (progress > 53) {
						}
						ButtonControl.check = true;

						// Speedrun button info
						if ((levelIndex + 1) % 9 == 0) {
							speedrunLabel.text = string.Format (Main.strings [42], System.Environment.NewLine,  sectionIndex + 1);
						}

						PlayerPrefs.SetInt ("Progress", progress);
						Debug.Log ("Progress " + progress);
					}

					UpdateResultsLabels ();
					UIManager.menuIndex = 0;

				} else {

					speedrunTime += levelTime;
					// Nine finishes bring speedrunIndex from 9 to 0, and reaching 0 shows the
					// section results.
					speedrunIndex--;
					
					if (speedrunIndex <= 0) {
						UpdateResultsLabels ();
						UIManager.menuIndex = 0;
					}

				}
			}
		}

		// Time accrues only while the timer runs and the player is alive, using scaled deltaTime.
		if (temp_timerStarted && !PlayerScript.dead) {
			levelTime += Time.deltaTime;
			if (speedrunMode && speedrunIndex < 10) {
				UpdateSpeedrunLabel ();
			}
		}

		// Unscaled time keeps the fade running even if Time.timeScale is 0.
		if (!speedrunMode) {
			speedrunLabel.color = Color.Lerp (speedrunLabel.color, UIManager.pause ? Color.white : Color.clear, Time.unscaledDeltaTime * 5);
		} else {
			speedrunLabel.color = Color.Lerp (speedrunLabel.color, Color.white, Time.unscaledDeltaTime * 5);
		}

	}
}

/// <summary>
/// Inspector-editable target time for one level, matched by a 1-based levelIndex.
/// </summary>
[System.Serializable]
public class AchievnentCard {
	public int levelIndex;
	public float record;
}
