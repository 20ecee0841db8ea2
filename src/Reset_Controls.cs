/*
 * Steps through control-scheme images when Reset_InputHelper sends horizontal steps, fading each
 * one in, and returns to the previous panel on Escape. The wait flag stays set for the length of
 * each fade, so steps that arrive mid-fade are dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Reset_Controls : MonoBehaviour
{
    public Image imageControls;
    public Sprite[] shemes;
    public CanvasGroup cg;
    private int schemeIndex;
    private bool wait;

    public GameObject previous;

    void Start ()
    {
    }
    void OnEnable()
    {
        Reset_InputHelper.hStep += Next;
        StartCoroutine(Fade());
    }
    void OnDisable ()
    {
        Reset_InputHelper.hStep -= Next;
        StopAllCoroutines();
        cg.alpha = 0f;
        // Stopping the coroutine can leave wait set, so it is cleared here; schemeIndex returns to 0
        // so the viewer reopens on the first scheme.
        wait = false;
        schemeIndex = 0;
    }

    void Update()
    {
        if(Input.GetButtonDown("Escape") && gameObject.activeInHierarchy)
        {
            // Escape reactivates previous before hiding this panel; OnDisable then unsubscribes
            // and resets the viewer.
            previous.SetActive(true);
            gameObject.SetActive(false);
        }
    }

    void Next (int sign)
    {
        if(wait) { return; }

        schemeIndex += sign;
        // The index wraps both ways: with three schemes, +1 from 2 gives 0 and −1 from 0 gives 2.
        if (schemeIndex < 0)
        {
            schemeIndex = shemes.Length - 1 ;
        }
        else if (schemeIndex > shemes.Length - 1)
        {
            schemeIndex = 0;
        }
        SoundManager.PlaySound(0);
        TitleCameraBG.instance.StartGlitch(false,0);
        StartCoroutine(Fade());
    }
    IEnumerator Fade()
    {
        cg.alpha = 0f;
        imageControls.sprite = shemes[schemeIndex];
        wait = true;
        while(cg.alpha != 1f)
        {
            // Unscaled time keeps the half-second fade running even when Time.timeScale is
            // lowered.
            cg.alpha = Mathf.MoveTowards(cg.alpha, 1f, Time.unscaledDeltaTime * 2f);
            yield return null;
        }
        wait = false;
    }
}
