/*
 * When started as a coroutine, Activate types each string of texts into the Text at one character
 * every 0.1 s. It clears the Text between strings and pauses one second after each. Start must run
 * first to fetch the Text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MessageScript : MonoBehaviour {

	Text t;
	string next_text;

	public string[] texts;

	void Start () {
		t = GetComponent<Text> ();
	}

	IEnumerator Activate () {

		for (int i = 0; i < texts.Length; i += 1) {
			next_text = texts [i];
			t.text = string.Empty;

			while (t.text != next_text) {
				for (int charIndex = 0; charIndex < next_text.Length; charIndex += 1) {
					t.text += next_text [charIndex];
					yield return new WaitForSeconds (0.1f);
				}
			}

			yield return new WaitForSeconds (1);
		} 
	}
}
