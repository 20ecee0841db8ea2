/*
 * Drives a vertical button menu over the level select screen: it appears half a second after
 * Start, moves a highlight frame between buttons with the Vertical axis, and on Action shrinks the
 * frame, hides itself and loads a scene through LevelsScript.Fade_Out. LevelsScript calls
 * RefreshHeader whenever its selection changes, storing the indices that Accept later turns into
 * scene numbers. The flag on means the menu is shown, and wait means a Pause transition is
 * running. Both gate the navigation code in Update.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class LevelsMenuScript : MonoBehaviour
{
    /// <summary>
    /// Set by RefreshHeader and read by Accept to choose the scene to load.
    /// </summary>
    int l_index;
    int s_index;
    float v;
    float v_timer;
    float h;
    float volume;

    public Text section_label;
    public Text level_label;
    public Text time_label;
    public Text bonus_label;
    public LevelsScript levels_script;

    /// <summary>
    /// Selected button. It stays out of range, at btn.Length from Start, until Pause(false) sets it
    /// and Next steps it into 0..btn.Length-1.
    /// </summary>
    int index = -1;
    CanvasGroup cg;

    public RectTransform[] btn;
    public RectTransform t;
    public RectTransform frame;
    int trophyID = 59973;
    Vector3 start_pos;

    public Text header;
    Text[] btn_text;
    Image frame_image;

    public AudioSource a;
    public AudioClip[] sounds;
    public UnityEvent onDisable;

    public void PlaySound(int index)
    {
        a.clip = sounds[index];
        a.Play();
    }

    // Use this for initialization
    void Start()
    {
        SpeedrunScript.final_time = 0f;
        SpeedrunScript.index = 0;
        SpeedrunScript.section_index = 0;
        Time.timeScale = 1f;
        index = btn.Length;
        t = GetComponent<RectTransform>();
        start_pos = t.position;
        cg = GetComponent<CanvasGroup>();
        cg.alpha = 0f;
        on = false;
        btn_text = new Text[btn.Length];

        for (int i = 0; i < btn.Length; i++)
        {
            btn_text[i] = btn[i].GetComponent<Text>();
        }

        volume = PlayerPrefs.GetFloat("Audio_Volume", 1f);
        AudioListener.volume = volume;

        frame_image = frame.GetComponent<Image>();

        wait = false;
        StartCoroutine(Pause(false));

        int bonus_count = 0;
        for (int i = 0; i < 10; i++)
        {
            if (PlayerPrefs.GetInt("MyBonus" + i) == 1)
            {
                bonus_count++;
            }
        }

        
    }

    public void RefreshHeader(int level_index, int section_index)
    {
        l_index = level_index;
        s_index = section_index;

        TimeSpan levelTime = TimeSpan.FromSeconds(PlayerPrefs.GetFloat("MyTime" + level_index));
        // Minutes, seconds and milliseconds, as the section line below: 125.4 s shows "02:05:400".
        string time = string.Format("{0:D2}:{1:D2}:{2:D2}", levelTime.Minutes, levelTime.Seconds, levelTime.Milliseconds);

        string bonus;

        if (PlayerPrefs.GetInt("MyBonus" + level_index) == 1)
        {
            bonus = "COLLECTED";
        }
        else
        {
            bonus = "EMPTY";
        }

        // Best section speedrun time, stored per section under its own key.
        TimeSpan speedrunTime = TimeSpan.FromSeconds(PlayerPrefs.GetFloat("SSRR" + s_index));
        string speedrunTimeText = string.Format("{0:D2}:{1:D2}:{2:D2}", speedrunTime.Minutes, speedrunTime.Seconds, speedrunTime.Milliseconds);

        // Labels count from one: section_index 0 prints SECTION 1, and level_index 4 prints #5.
        section_label.text = "<color=grey>SECTION " + (section_index + 1) + " SPEEDRUN</color> " + speedrunTimeText;
        level_label.text = "#" + (level_index + 1);
        time_label.text = time;
        bonus_label.text = bonus;

        
        
    }

    bool wait;
    bool on;

    /// <summary>
    /// Shows the menu when accept is false; when it is true, it hides the menu and then confirms.
    /// Setting wait before the first yield blocks navigation in Update for the whole transition.
    /// </summary>
    public IEnumerator Pause(bool accept)
    {
        wait = true;
        frame.SetParent(t);

        if (!accept)
        {
            yield return new WaitForSeconds(0.5f);
            cg.alpha = 1f;
            on = true;
            frame.localPosition = Vector2.zero;
            frame.sizeDelta = Vector2.zero;

            // Next below adds one to index, so the highlight starts on button 1 when
            // PlayerScript.dead is set and on button 0 otherwise.
            if (PlayerScript.dead) { index = 0; } else { index = -1; }

            StopAllCoroutines();
            StartCoroutine("Next", -1);

            PlayerPrefs.SetFloat("Audio_Volume", volume);

            wait = false;
        }
        else
        {
            var timer = 0f;

            // The timer grows five times faster than real time, so the frame shrinks for about 0.4
            // s. Unscaled time keeps it running even when Time.timeScale is zero.
            while (timer < 2f)
            {
                frame.localPosition = Vector2.Lerp(frame.localPosition, Vector2.zero, Time.unscaledDeltaTime * 12f);
                frame.sizeDelta = Vector2.Lerp(frame.sizeDelta, Vector2.zero, Time.unscaledDeltaTime * 12f);
                timer += Time.unscaledDeltaTime * 5f;
                yield return null;
            }

            cg.alpha = 0f;
            on = false;
            CameraScript.cFar = Color.yellow / 2f;
            CameraScript.shakeMgt = 2f;

            PlayerPrefs.SetFloat("Audio_Volume", volume);

            if (accept)
            {
                Accept();
            }
            else
            {
                wait = false;
            }
        }
    }

    /// <summary>
    /// Moves the selection by -sign, so a positive Vertical value moves to the previous button. The
    /// frame is reparented first, so its target position (0, 2) and size (16, 0) are relative to
    /// the chosen button. The easing runs for about one second.
    /// </summary>
    IEnumerator Next(int sign)
    {
        
        index -= sign;
        SoundManager.PlaySound(2);
        frame.SetParent(btn[index]);
        var timer = 0f;

        while (timer < 2f)
        {
            frame.localPosition = Vector2.Lerp(frame.localPosition, new Vector2(0f, 2f), Time.unscaledDeltaTime * 32f);
            frame.sizeDelta = Vector2.Lerp(frame.sizeDelta, new Vector2(16f, 0f), Time.unscaledDeltaTime * 32f);
            timer += Time.unscaledDeltaTime * 2f;
            yield return null;
        }
    }

     /// <summary>
     /// Button 0 loads scene l_index + 2 (level 4 gives 6). Button 1 sets up a section speedrun and
     /// loads s_index * 9 + 2 (section 1 gives 11). Button 2 loads scene 0.
     /// </summary>
     void Accept()
    {
        Debug.Log(index);

        onDisable.Invoke();

        if (index == 0)
        {
            levels_script.StartCoroutine("Fade_Out", l_index + 2);
        }

        if (index == 1)
        {
            SpeedrunScript.final_time = 0f;
            SpeedrunScript.index = 9;
            SpeedrunScript.section_index = s_index;

            levels_script.StartCoroutine("Fade_Out", (s_index * 9) + 2);
            Debug.Log(s_index * 9 + 2);
        }

        if (index == 2)
        {
            levels_script.StartCoroutine("Fade_Out", 0);
        }

        wait = false;
    }

    private void Update()
    {
        // Action shows a hidden menu; when the menu is shown, it cancels frame animations and
        // confirms the current button.
        if (Input.GetButtonDown("Action"))
        {
            if (!on)
            {
                StartCoroutine(Pause(false));
            }
            else
            {
                StopAllCoroutines();
                SoundManager.PlaySound(1);
                StartCoroutine(Pause(true));
            }
        }

        if (on && !wait)
        {

            v = Input.GetAxis("Vertical");

            if (v != 0)
            {
                if (v_timer <= 0f)
                {
                    
                    v_timer = 1f;

                    // Steps only when index - sign(v) stays within 0..btn.Length-1: on button 0,
                    // pushing up gives -1 and is ignored. Holding repeats every 0.2 s as v_timer
                    // falls from 1.
                    if (index - Mathf.Sign(v) >= 0f && index - Mathf.Sign(v) <= btn.Length - 1)
                    {
                        StopAllCoroutines();
                        StartCoroutine("Next", (int)Mathf.Sign(v));
                    }
                }
                else
                {
                    v_timer -= Time.unscaledDeltaTime * 5f;
                }

             

            }
            else
            {
                // Releasing the axis clears the delay, so the next push steps at once.
                v_timer = 0f;

                if (Input.GetButtonDown("Action"))
                {
                    StopAllCoroutines();
                    StartCoroutine(Pause(false));
                }
            }
        }
    }
}
