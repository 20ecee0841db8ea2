/*
 * Runs an end screen: the background fades in from transparent and the camera zooms out from
 * orthographic size 0.5, while a coroutine sets UIManager.menuIndex to 0 after half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DemoEnd : MonoBehaviour {

	public Camera cam;
	public SpriteRenderer bgImage;
	public Text demoText;

	// Use this for initialization
	void Start () {

		bgImage.color = Color.clear;
		cam.orthographicSize = 0.5f;
		StartCoroutine (End());

		demoText.text = string.Format(Main.strings[48].ToUpper(), System.Environment.NewLine);

	}
	
	public void Fade_Out(int index){
		SceneManager.LoadScene (1);
	}
	
	IEnumerator End () {
		
		yield return new WaitForSeconds (0.5f);
		UIManager.menuIndex = 0;
	}

	// Update is called once per frame
	void Update () {
		
		// Each frame closes a deltaTime-scaled share of the remaining gap, about 2.5% at 60 fps,
		// so the values approach 70% white and size 3 without landing on them exactly.
		bgImage.color = Color.Lerp (bgImage.color, Color.white * 0.7f, Time.deltaTime * 1.5f);
		cam.orthographicSize = Mathf.Lerp (cam.orthographicSize, 3, Time.deltaTime);

	}





}
