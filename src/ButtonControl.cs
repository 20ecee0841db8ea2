using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonControl : MonoBehaviour {
	public GameObject[] buttons = new GameObject[3];
	public static bool check;
	/*
	0 = RETRY button
	1 = NEXT LEVEL button
	2 = RETURN TO MAIN MENU button
	*/

	void Start () {
		Check();
	}
	
	void Update () {
		if (check){
			Check();
			check = false;
		}
	}

	/// <summary>
	/// Indexes 0 to 2 are read, so the assigned array must hold three buttons.
	/// </summary>
	void Check(){
		if(PlayerScript.dead){
			buttons[0].SetActive(false);
		} else {
			buttons[0].SetActive(true);
		}

		if(GameManager.speedrunMode){
			buttons[2].SetActive(true);
			buttons[1].SetActive(false);
		} else {
			buttons[2].SetActive(false);
			// Scene index minus 2 is the level number. For scene 12, level is 10 and levelSection is 1.
			// With progress 18, openSection is (18-9)/9 = 1, so next is shown.
			int level = SceneManager.GetActiveScene().buildIndex;
			level -= 2;
			int progress = GameManager.progress;
			int levelSection = Mathf.FloorToInt(level / 9.0f);
			int openSection = Mathf.FloorToInt((progress-9) / 9.0f);
			if (levelSection <= openSection){
				buttons[1].SetActive(true);
			} else {
				buttons[1].SetActive(false);
			}
		}
	}
}
