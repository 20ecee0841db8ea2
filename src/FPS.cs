/*
 * Shows frame time and FPS in the attached Text, smoothed by an exponential moving average that
 * weights each new frame 10%.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour {

	float deltaTime = 0.0f;
	Text t;
	
	void Start(){
		
		t = GetComponent<Text> ();
		
	}
	
	void Update () {
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		t.text = string.Format("{0:0.0} ms\n{1:0.} fps", msec, fps);
	}
}
