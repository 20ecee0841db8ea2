/*
 * Shows end-of-level results. UpdateInfo fills the normal time, target, best and keys texts,
 * SetSpeedrunResults fills the speedrun texts, and each stores four glow flags and switches which
 * objs groups are visible. On enable the component registers as the current UI, hides the four
 * glows and runs GlowResults. GlowResults first reads glowStates after 0.25 s, so the results must
 * be set before then and the array must hold at least four flags.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Reset_ResultsUI : MonoBehaviour
{
	bool[] glowStates;
	public GameObject[] objs;
	public CanvasGroup timeGlow;
	public CanvasGroup bestGlow;
	public CanvasGroup targetGlow;
	public CanvasGroup keysGlow;
	public Text timeText, targetTimeText, bestText, keysText, srLabelText;
	public RectTransform[] tGlows;
	public LevelTags tags;

	void OnEnable()
	{
		Reset_GameManager.instance.currentUI = gameObject;
		timeGlow.alpha = 0;
		bestGlow.alpha = 0;
		targetGlow.alpha = 0;
		keysGlow.alpha = 0;

		StartCoroutine(GlowResults());
	}
	void OnDisable()
	{
		StopAllCoroutines();
	}
	public void UpdateInfo(string[] resultsStrings, bool[] newGlowStates)
	{
		timeText.text = resultsStrings[0];
		targetTimeText.text = resultsStrings[1];
		bestText.text = resultsStrings[2];
		keysText.text = resultsStrings[3];
		glowStates = newGlowStates;
		// Normal results show groups 0 to 2 and hide the speedrun group 3.
		objs[0].SetActive(true);
		objs[1].SetActive(true);
		objs[2].SetActive(true);
		objs[3].SetActive(false);
	}
	public void SetSpeedrunResults(string srTime, string srBest, bool srNewBest, int sectionIndex, bool[] newGlowStates)
	{
		timeText.text = srTime;
		bestText.text = srBest;
		// The label shows srSectionIndex + 1, so index 2 reads as section 3; index 6 uses a
		// separate upper-cased string.
		if(Reset_GameManager.srSectionIndex != 6)
			srLabelText.text = Main.strings[18] + (Reset_GameManager.srSectionIndex + 1).ToString();
		else
			srLabelText.text = Main.strings[69].ToUpper();
		glowStates = newGlowStates;
		objs[0].SetActive(true);
		objs[1].SetActive(false);
		objs[2].SetActive(false);
		objs[3].SetActive(true);
	}
	/// <summary>
	/// Plays the flagged glows in the order time, best, target, keys, about 0.25 s apart in
	/// unscaled time; the target and keys glows also show their tags and add camera shake.
	/// </summary>
	IEnumerator GlowResults()
	{
		float timer;

		timer = 0;
		while(timer < 0.25f)
		{
			timer+=Time.unscaledDeltaTime;
			yield return null;
		}

		if(glowStates[0])
		{
			StartCoroutine(Glow(timeGlow));
			timer = 0;
			while(timer < 0.25f)
			{
				timer+=Time.unscaledDeltaTime;
				yield return null;
			}
		}
		if(glowStates[1])
		{
			StartCoroutine(Glow(bestGlow));
			timer = 0;
			while(timer < 0.25f)
			{
				timer+=Time.unscaledDeltaTime;
				yield return null;
			}
		}
		if(glowStates[2])
		{
			StartCoroutine(Glow(targetGlow));
			yield return new WaitForEndOfFrame();
			tags.ShowTarget();
			CameraScript.shakeMgt+=2;
			timer = 0;
			while(timer < 0.25f)
			{
				timer+=Time.unscaledDeltaTime;
				yield return null;
			}
		}
		if(glowStates[3])
		{
			StartCoroutine(Glow(keysGlow));
			yield return new WaitForEndOfFrame();
			tags.ShowKeys();
			CameraScript.shakeMgt+=2;
		}
	}
	/// <summary>
	/// Flashes a glow: alpha rises at 8 per second (about 0.125 s), then falls at 1 per second
	/// (about 1 s), in unscaled time so it runs while the game is paused.
	/// </summary>
	IEnumerator Glow(CanvasGroup cg)
	{
		float alpha = 0;
		while(alpha != 1)
		{
			alpha = Mathf.MoveTowards(alpha, 1, Time.unscaledDeltaTime * 8);
			cg.alpha = alpha;
			yield return null;
		}
		while(alpha != 0)
		{
			alpha = Mathf.MoveTowards(alpha, 0, Time.unscaledDeltaTime);
			cg.alpha = alpha;
			yield return null;
		}
	}
}
