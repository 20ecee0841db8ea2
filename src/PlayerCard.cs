/*
 * Shows one leaderboard entry's rank, name and time in three texts, fading the card in each time
 * new info is set; Clear puts a dash in all three.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCard : MonoBehaviour
{
    public CanvasGroup cg;
    public Text[] texts = new Text[3];
    private string clear = "-";

    /// <summary>
    /// A fade stopped by disabling would leave the card part-transparent, so alpha is restored
    /// here.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
        cg.alpha = 1f;
    }

    public void SetInfo (PlayerCardInfo info)
    {
        texts[0].text = info.rank.ToString();
        texts[1].text = info.name;
        texts[2].text = Helper.FormatTime(info.time/1000f);
        StopAllCoroutines();
        StartCoroutine(Fade());
    }
    IEnumerator Fade ()
    {
        cg.alpha = 0f;
        while(cg.alpha != 1f)
        {
            // At 2 units per second, the fade from 0 to 1 takes half a second of scaled time.
            cg.alpha = Mathf.MoveTowards(cg.alpha, 1f, Time.deltaTime * 2f);
            yield return null;
        }
    }
    public void Clear ()
    {
        texts[0].text = clear;
        texts[1].text = clear;
        texts[2].text = clear;
        StopAllCoroutines();
    }
    public void HardReset ()
    {
        Clear();
    }
}
