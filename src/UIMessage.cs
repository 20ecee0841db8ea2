/*
 * Shows a single message through a static instance. Show cancels any running fade, sets
 * upper-cased text and fades the canvas group in. If a delay is given, it holds the message for
 * that long and then fades it out. Clear stops the fade and hides the message at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIMessage : MonoBehaviour 
{
	public static UIMessage instance = null;

	public CanvasGroup cg;
	public Text msgText;

	void Awake()
	{
		instance = this;
		cg.alpha = 0f;
	}

	public void Clear()
	{
		StopAllCoroutines();
		cg.alpha = 0f;
	}

	public void Show(string newText = "", float delay = 0f)
	{
		StopAllCoroutines();
		cg.alpha = 0f;

		// An empty newText shows a fallback text built from Main.strings[25].
		if(newText != string.Empty){ msgText.text = newText.ToUpper(); }
		else{ msgText.text = "R - " + Main.strings[25].ToUpper(); }
		StartCoroutine(Fade(delay));
	}

	IEnumerator Fade(float delay)
	{
		// Unscaled time keeps the fade running while timeScale is zero. At four alpha units per
		// second, a full fade takes 0.25 seconds.
		while(cg.alpha != 1f)
		{
			cg.alpha = Mathf.MoveTowards(cg.alpha, 1f, Time.unscaledDeltaTime * 4f);
			yield return null;
		}

		// A zero delay leaves the message visible until Show or Clear runs again.
		if(delay != 0f)
		{
			float time = 0f;
			while(time < delay)
			{
				time += Time.unscaledDeltaTime;
				yield return null;
			}

			while(cg.alpha != 0f)
			{
				cg.alpha = Mathf.MoveTowards(cg.alpha, 0f, Time.unscaledDeltaTime * 4f);
				yield return null;
			}
		}
	}
}
