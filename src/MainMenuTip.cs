/*
 * On start the tip is parked 128 units below its anchor and filled from Main.strings when the
 * index is in range, with {0} in the string replaced by a newline. FadeIn then waits one second,
 * eases the tip up, holds it for ten seconds and calls FadeOut. ForceOut cancels that sequence and
 * slides the tip out at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MainMenuTip : MonoBehaviour {
    //Puts a brief tip on screen that slides in from below and out again

    public RectTransform t;

    bool wait;

    public Text tipText;

    //Index into Main.strings
    public int localizationIndex = 12;

    void Start() {
        t = GetComponent<RectTransform>();
        t.localPosition = new Vector2(0, -128);
        if (localizationIndex < Main.strings.Count) {
            tipText.text = string.Format(Main.strings[localizationIndex], System.Environment.NewLine);
        }

        StartCoroutine(FadeIn());
    }

	public void ForceOut () {
		StopAllCoroutines ();
		StartCoroutine (FadeOut ());
	}

    IEnumerator FadeIn() {
        yield return new WaitForSeconds(1);

        // Lerp closes 6 × deltaTime of the gap each frame, so the rounded y test is what ends the
        // approach.
        while (Mathf.Round(t.localPosition.y) != 0) {
            t.localPosition = Vector2.Lerp(t.localPosition, Vector2.zero, Time.deltaTime * 6);
            yield return null;
        }

		yield return new WaitForSeconds (10);
		StartCoroutine (FadeOut ());
    }

    IEnumerator FadeOut() {
        while (Mathf.Round(t.localPosition.y) != -128) {
            t.localPosition = Vector2.Lerp(t.localPosition, new Vector2(0,-128), Time.deltaTime * 6);
            yield return null;
        }
    }
}
