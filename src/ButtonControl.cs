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
			// Scene index minus 2 is the level number. For scene 12, i is 10 and a is 1. With
			// progress 18, b is (18-9)/9 = 1, so next is shown.
			int i = SceneManager.GetActiveScene().buildIndex;
			i -= 2;
			int p = GameManager.progress;
			int a = Mathf.FloorToInt(i / 9.0f);
			int b = Mathf.FloorToInt((p-9) / 9.0f);
			if (a <= b){
				buttons[1].SetActive(true);
			} else {
				buttons[1].SetActive(false);
			}
		}
	}
}
