/*
 * Computes a completion percentage from saved per-level flags and shows it on a canvas group.
 * Awake hides the canvas and computes the score. Glitch shows random percentages with a sound
 * until StopGlitch stops all coroutines, reveals the real value, may grant an achievement at 100%,
 * and starts Fade.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Judge : MonoBehaviour
{
	public Text text;
    public CanvasGroup cg;

    
    int roundedProgress;

	void Awake ()
	{
        cg.alpha = 0;
        Judgement ();
	}

    public IEnumerator Glitch ()
    {
        cg.alpha = 1;

        while (true)
		{
			text.text = Main.strings [64].ToUpper () + " " + Random.Range (0, 100) + "%";
            SoundManager.PlaySound (0);
            yield return new WaitForSeconds (0.08f);
        }
    }

    public IEnumerator Fade ()
    {
        yield return new WaitForSeconds (1.5f);
        // MoveTowards lands exactly on 0, so the loop ends. At 2 per second, fading from an alpha
        // of 1 takes half a second.
        while (cg.alpha != 0)
        {
            cg.alpha = Mathf.MoveTowards (cg.alpha, 0, Time.unscaledDeltaTime * 2);
            yield return null;
        }
    }

    public void StopGlitch ()
    {
        StopAllCoroutines ();
        text.text = Main.strings [64].ToUpper () + " " + roundedProgress + "%";
        if (roundedProgress == 100 && SteamManager.Initialized && MySteam.instance)
            MySteam.SetAchievement("TheKing");
        StartCoroutine (Fade ());
    }

    public void Judgement ()
    {
        int levels = 54;
        int collectedKeys = 0;
        int targetTimesReached = 0;

        for (int i = 0; i < levels; i++)
        {
            string tKey = "TargetTimeReached_l" + i;
            string kKey = "AllKeysCollected_l" + i;

            bool targetReached = PlayerPrefs.GetInt (tKey) == 1;
            bool keysCollected = PlayerPrefs.GetInt (kKey) == 1;

            if (targetReached) targetTimesReached++;
            if (keysCollected) collectedKeys++;

            Debug.Log ("Level " + i + ", target " + targetReached + ", keys " + keysCollected);
        }

        // Each of the 54 levels has two flags, so 30 keys plus 24 targets gives 54/108 = 0.5,
        // which rounds to 50.
        float percentage = (float)(collectedKeys + targetTimesReached) / (levels * 2);

        roundedProgress = Mathf.RoundToInt (percentage * 100);

        Debug.Log (roundedProgress + "%");
    }
}
