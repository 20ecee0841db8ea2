/*
 * Drives a leaderboard panel: vertical input steps cycle through the boards in lNames, horizontal
 * steps cycle through three ranges, and each change resets the cards and calls
 * MySteam.instance.Find for the current board. The public RefreshCards coroutine fills the cards
 * back in, fading the panel in first if it is not fully visible. The wait flag is raised when a
 * change starts and lowered when a fade or refresh ends, and the input handlers return early while
 * it is set. Escape returns to previousObj, and disabling unhooks input and resets the cards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LeadersUI : MonoBehaviour
{
    [System.NonSerialized] public static LeadersUI instance;
    public RectTransform t;
    public GameObject previousObj;
    public bool wait;
    /// <summary>
    /// lNames holds one board name per index, passed to Find; index 6 gets its own label instead of
    /// a number.
    /// </summary>
    public Text lLabel; public string[] lNames = new string[7];
    /// <summary>
    /// Maps each range 0 to 2 to an index into Main.strings, used for the label shown between angle
    /// brackets.
    /// </summary>
    public Text rangeText; public int[] rangeNames = new int[] {14, 15, 16};
    public Text leadersText;
    public CanvasGroup cg;

    private int lIndex;
    // The fade-out of the last board change, stopped when the new cards fade in.
    private Coroutine fadeOut;

    public PlayerCard[] cards;

    private void Awake()
    {
        instance = this;
        leadersText.text = Main.strings[1].ToUpper();
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].HardReset();
        }
    }

    private void OnEnable()
    {
        // Input stays blocked until the first fade or refresh ends; alpha starts at 0, so
        // RefreshCards fades the panel in.
        wait = true;

        Reset_InputHelper.vStep += NextLeaderboard;
        Reset_InputHelper.hStep += ChangeRange;

        // alpha
        cg.alpha = 0f;

        // text
        if (lIndex != 6){
            lLabel.text = Main.strings[18] + (lIndex+1).ToString();
        } else {
            lLabel.text = Main.strings[69].ToUpper();
        }

        MySteam.instance.Find(lNames[lIndex]);
    }

    private void OnDisable()
    {
        Reset_InputHelper.vStep -= NextLeaderboard;
        Reset_InputHelper.hStep -= ChangeRange;

        StopAllCoroutines();
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].HardReset();
        }
        wait = false;
    }

    private IEnumerator Fade(int alpha)
    {
        wait = true;
        if (alpha == 1){
            cg.alpha = 0f;
        } else {
            cg.alpha = 1f;
        }
        // MoveTowards lands exactly on the target, so the equality test ends the loop; at 4 per
        // unscaled second a full fade takes 0.25 s and runs even when Time.timeScale is 0.
        while (cg.alpha != alpha) {
            cg.alpha = Mathf.MoveTowards(cg.alpha, alpha, Time.unscaledDeltaTime * 4f);
            yield return null;
        }
        wait = false;
    }

    private void Update()
    {
        if (previousObj)
        {
            if (Input.GetButtonDown("Escape"))
            {
                GoTo(previousObj);
            }
        }
    }

    private void GoTo(GameObject nextObj)
    {
        StopAllCoroutines();
        nextObj.SetActive(true);
        gameObject.SetActive(false);
    }

    private void NextLeaderboard(int sign = 1)
    {
        if (wait)
        {
            return;
        }
        wait = true;
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].HardReset();
        }

        // Wraps both ways: with 7 names, index 6 plus 1 becomes 0 and index 0 minus 1 becomes 6.
        lIndex += sign;
        if (lIndex > lNames.Length-1)
        {
            lIndex = 0;
        }
        if (lIndex < 0)
        {
            lIndex = lNames.Length-1;
        }

        // text
        if (lIndex != 6){
            lLabel.text = Main.strings[18] + (lIndex+1).ToString();
        } else {
            lLabel.text = Main.strings[69].ToUpper();
        }
        rangeText.text = string.Format("< {0} >", Main.strings[rangeNames[0]].ToUpper() );
        // A new board always starts at the first range, so the label and MySteam's range are reset
        // together before Find.
        MySteam.instance.range = 0;

        MySteam.instance.Find(lNames[lIndex]);
        SoundManager.PlaySound(0);

        // fade
        fadeOut = StartCoroutine( Fade(0) );
    }

    private void ChangeRange(int sign = 1)
    {
        if (wait)
        {
            return;
        }
        wait = true;
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].HardReset();
        }
        
        int newRange = MySteam.instance.range;
        newRange += sign;
        // Cycles 0, 1, 2: from 2 a step of +1 goes to 0, and from 0 a step of -1 goes to 2. There
        // is no fade here, so the panel stays visible while the cards reload.
        if (newRange > 2){
            newRange = 0;
        }
        if (newRange < 0){
            newRange = 2;
        }

        rangeText.text = string.Format("< {0} >", Main.strings[rangeNames[newRange]].ToUpper() );
        MySteam.instance.range = newRange;

        MySteam.instance.Find(lNames[lIndex]);
        SoundManager.PlaySound(0);
    }

    public IEnumerator RefreshCards(List<PlayerCardInfo> infos)
    {
        // Only fades in when the panel is not already fully visible, so a range change does not
        // flash. A fade-out still running would pull alpha the other way, so it is stopped first.
        if (fadeOut != null){
            StopCoroutine(fadeOut);
        }
        if (cg.alpha < 1f){
            yield return StartCoroutine(Fade(1));
        }
        wait = true;
        for (int i = 0; i < cards.Length; i++)
        {
            // If the panel was hidden partway through, stop and release wait.
            if (!gameObject.activeInHierarchy)
            {
                wait = false;
                yield break;
            }
            // Cards past the number of entries are cleared: with 3 entries and 10 cards, 3 are
            // filled and 7 cleared, and the pass takes about one second.
            if (i < infos.Count)
            {
                cards[i].SetInfo(infos[i]);
            } else {
                cards[i].Clear();
            }
            yield return new WaitForSeconds(.1f);
        }
        wait = false;
    }
}
