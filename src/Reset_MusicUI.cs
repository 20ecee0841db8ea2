/*
 * Music player panel: horizontal steps seek the MusicBox's AudioSource by a tenth of the clip, and
 * vertical steps switch track while the name and credit slide out and back in. wait blocks both
 * inputs during that slide, and the progress bar follows playback every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Reset_MusicUI : MonoBehaviour
{
    public Image currentBar;
    public Text textTrackName, textAttribution;

    private MusicBox music;
    public RectTransform t;
    public CanvasGroup cg;
    private string[] trackInfo;
    private bool wait = false;

    void Awake()
    {
        if (!music)
        {
            music = MusicBox.instance;
        }
    }
    void OnEnable ()
    {
        Reset_InputHelper.hStep += SetTime;
        Reset_InputHelper.vStep += NextTrack;
        // Registers this panel as the manager's current UI and resets its position and alpha,
        // since OnDisable may have stopped a slide midway.
        Reset_GameManager.instance.currentUI = gameObject;
        RefreshName();
        t.anchoredPosition = Vector2.zero;
        cg.alpha = 1f;
    }
    void OnDisable ()
    {
        Reset_InputHelper.hStep -= SetTime;
        Reset_InputHelper.vStep -= NextTrack;
        StopAllCoroutines();
        wait = false;
    }

    void SetTime(int sign)
    {
        if(wait) { return; }

        // Seeking wraps to the start rather than passing the last second: for a 100 s clip at 95
        // s, +1 gives 105, which is not below 99, so time becomes 0; at 5 s, −1 gives −5 and the
        // clamp makes it 0.
        float newTime = music.a.time + sign * music.a.clip.length/10f;
        if( newTime < music.a.clip.length - 1f )
        {
            music.a.time = Mathf.Clamp(music.a.time + sign * music.a.clip.length / 10f, 0f, music.a.clip.length - 1f);
        }
        else
        {
            music.a.time = 0f;
        }
    }
    void RefreshName ()
    {
        if (!music)
        {
            music = MusicBox.instance;
        }
        // Clip names are split on underscores, with the first part shown as the title and the
        // second as the credit, so each name needs at least one underscore.
        trackInfo = music.music[ music.current_index ].name.Split('_');
        textTrackName.text = (music.current_index + 1) + ". " + trackInfo[0];
        textAttribution.text = "by " + trackInfo[1];
    }
    void NextTrack(int sign)
    {
        if(wait) { return; }

        music.a.Stop();
        music.current_index = Helper.IntStep(music.current_index, sign, music.music.Length);
        music.a.clip = music.music[music.current_index];
        music.a.time = 0f;
        music.a.Play();
        music.a.pitch = 0.75f;
        SoundManager.PlaySound(0);
        StartCoroutine(Fade(-sign));
    }
    IEnumerator Fade(int sign)
    {
        wait = true;
        Vector2 fadeOutPos = new Vector2(0, 64*-sign);
        int old_y = 0;
        while(cg.alpha != 0f)
        {
            cg.alpha = Mathf.MoveTowards(cg.alpha, 0f, Time.unscaledDeltaTime * 8f);
            // The panel moves only when the rounded pixel offset changes. Fading out at 8 per
            // second takes 0.125 s and slides it up to 64 pixels; it then re-enters from 32 pixels
            // on the other side over 0.25 s.
            int y = Mathf.RoundToInt((1f-cg.alpha) * 64f);
            if(old_y != y)
            {
                t.anchoredPosition = new Vector2(0, y*-sign);
                old_y = y;
            }
            yield return null;
        }
        RefreshName();
        t.anchoredPosition = new Vector2(0, 32 * sign);
        while (cg.alpha != 1f)
        {
            cg.alpha = Mathf.MoveTowards(cg.alpha, 1f, Time.unscaledDeltaTime * 4f);
            int y = Mathf.RoundToInt((1f - cg.alpha) * 32f);
            if (old_y != y)
            {
                t.anchoredPosition = new Vector2(0, y * sign);
                old_y = y;
            }
            yield return null;
        }
        t.anchoredPosition = Vector2.zero;
        wait = false;
    }

    void Update ()
    {
        // For example, 30 s into a 120 s clip fills the bar to 0.25.
        currentBar.fillAmount = Mathf.Clamp01(music.a.time / music.a.clip.length);
    }
}
