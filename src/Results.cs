/*
 * Shows a level results panel with this run's time, the saved best time and the bonus tally, and
 * lets the player move a highlight frame across buttons to pick an action. Pause(false) shows the
 * panel, fills in the results and starts Next to place the frame. Update then reads input, but
 * only while the panel is on, no animation holds wait, and UIM.paused is set. Pause(true) shrinks
 * the frame and calls Accept, which acts on the selected index. In speedrun mode the panel is
 * skipped and play resumes.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Results : MonoBehaviour
{
    /// <summary>
    /// Build index minus two; it keys this level's saved best time and bonus flag.
    /// </summary>
    int current_level_index;

    /// <summary>
    /// Selected button; Next wraps it into 0..btn.Length-1.
    /// </summary>
    int index = -1;
    /// <summary>
    /// v_timer works as a latch so that each push of the horizontal axis moves the selection only
    /// one step.
    /// </summary>
    float v, v_timer, h, volume;
    /// <summary>
    /// True while Pause is running; Update takes no input then.
    /// </summary>
    bool wait;
    bool on;
    CanvasGroup cg;

    public RectTransform[] btn;
    public RectTransform t;
    public RectTransform frame;

    [Header("RESULTS")]
    public static int bonus_count, bonus_max;

    public Text time, old_time, bonus;
    Text[] btn_text;
    Image frame_image;

    string time_name, bonus_name;

    void Awake()
    {
        current_level_index = SceneManager.GetActiveScene().buildIndex - 2;

        time_name = "MyTime" + current_level_index;
        bonus_name = "MyBonus" + current_level_index;

        // Starting at 1 means the axis must read zero once before the first step.
        v_timer = 1;
        // Statics keep their values across scene loads, so they are reset for each level here.
        bonus_count = 0;
        bonus_max = 0;

        Time.timeScale = 1;
        index = btn.Length;

        t = GetComponent<RectTransform>();
        cg = GetComponent<CanvasGroup>();

        cg.alpha = 0;
        on = false;

        btn_text = new Text[btn.Length];

        for (int b = 0; b < btn.Length; b++)
        {
            btn_text[b] = btn[b].GetComponent<Text>();
        }

        frame_image = frame.GetComponent<Image>();

        wait = false;
    }

    void My_Results()
    {
        var levelTime = UIM.player_timer;
        // In speedrun mode the time is added to the total, and the last level of the run loads the
        // speedrun results scene.
        if (SpeedrunScript.index > 0)
        {
            SpeedrunScript.final_time += levelTime;

            Debug.Log(SpeedrunScript.final_time + " " + SpeedrunScript.index);


            if (SpeedrunScript.index > 1)
            {
                SpeedrunScript.index--;
            }
            else
            {
                SpeedrunScript.index--;
                Application.LoadLevel("SpeedrunResults");
            }
        }

        TimeSpan ts = TimeSpan.FromSeconds(levelTime);
        // 75.5 seconds gives "01:15:500"; D2 only pads, so milliseconds can show three digits.
        string timetext = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Minutes, ts.Seconds, ts.Milliseconds);
        time.text = timetext;

        float bestTime = PlayerPrefs.GetFloat(time_name);
        // GetFloat returns 0 for a missing key, so 0 is read as no saved record.
        if (bestTime != 0)
        {
            ts = TimeSpan.FromSeconds(bestTime);
            timetext = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Minutes, ts.Seconds, ts.Milliseconds);
            old_time.text = "BEST TIME " + timetext;

            if (levelTime < bestTime)
            {
                CameraScript.cFar = Color.yellow / 2;
                CameraScript.shakeMgt = 2;

                time.text += "<color=yellow> NEW</color>";
                PlayerPrefs.SetFloat(time_name, levelTime);
            }
        }
        else
        {
            old_time.text = "NO DATA";
            PlayerPrefs.SetFloat(time_name, levelTime);
        }

        // When both counts are zero the else branch runs, so the bonus flag is still saved.
        if (bonus_count < bonus_max)
        {
            bonus.text = "BONUS " + bonus_count.ToString() + "<color=#FFFFFF88>/" + bonus_max.ToString() + "</color>";
        }
        else
        {
            PlayerPrefs.SetInt(bonus_name, 1);
            bonus.text = "BONUS <color=yellow>" + bonus_count.ToString() + "/" + bonus_max.ToString() + "</color>";
        }
    }

    public IEnumerator Pause(bool accept)
    {
        if (SpeedrunScript.index > 0)
        {
            My_Results();
            CameraScript.time_warp = 0.5f;
            UIM.paused = false;

            yield break;
        }

        wait = true;

        frame.SetParent(t);

        if (!accept)
        {
            cg.alpha = 1;
            on = true;

            frame.localPosition = Vector2.zero;
            frame.sizeDelta = Vector2.zero;

            // Next(-1) adds one to this, so the frame starts on button 1 if the player died and on
            // button 0 otherwise.
            index = PlayerScript.dead ? 0 : -1;

            // This stops any running Next so that two frame animations never run at once.
            StopAllCoroutines();
            StartCoroutine("Next", -1);

            My_Results();
            wait = false;
        }
        else
        {
            SoundManager.PlaySound(1);

            float timer = 0;
            // Timer grows 5 per unscaled second, so the frame shrinks for about 0.4 s whatever the
            // time scale.
            while (timer < 2)
            {
                frame.localPosition = Vector2.Lerp(frame.localPosition, Vector2.zero, Time.unscaledDeltaTime * 10);
                frame.sizeDelta = Vector2.Lerp(frame.sizeDelta, Vector2.zero, Time.unscaledDeltaTime * 10);

                timer += Time.unscaledDeltaTime * 5;
                yield return null;
            }
            cg.alpha = 0;
            on = false;
            CameraScript.cFar = Color.yellow / 2;
            CameraScript.shakeMgt = 6;

            if (accept) Accept();
            else
            {
                UIM.paused = false;
                wait = false;
            }
        }
    }


    IEnumerator Next(int sign)
    {
        SoundManager.PlaySound(2);

        index -= sign;

        CameraScript.cFar *= 1.1f;
        CameraScript.shakeMgt = 1;

        // With 4 buttons, index 0 and sign 1 give -1, which wraps to 3.
        if (index > btn.Length - 1) index = 0;
        else if (index < 0) index = btn.Length - 1;

        frame.SetParent(btn[index]);

        float timer = 0;
        // Timer grows 2 per second, so the frame eases onto the button for about one unscaled
        // second.
        while (timer < 2)
        {
            frame.localPosition = Vector2.Lerp(frame.localPosition, new Vector2(0, 2), Time.unscaledDeltaTime * 10);
            frame.sizeDelta = Vector2.Lerp(frame.sizeDelta, new Vector2(8, 0), Time.unscaledDeltaTime * 10);

            timer += Time.unscaledDeltaTime * 2;
            yield return null;
        }
    }

    void Accept()
    {
        // Index 0 resumes play, 1 reloads this scene and 3 loads scene 0; any other index only
        // clears wait.
        if (index == 0) UIM.paused = false;
        if (index == 1) Application.LoadLevel(Application.loadedLevel);
        if (index == 3) Application.LoadLevel(0);

        wait = false;
    }


    void Update()
    {
        if (!on || wait) return;

        if (UIM.paused)
        {
            v = Input.GetAxis("Horizontal");

            // Releasing the axis clears v_timer, which allows the next step.
            if (v != 0)
            {
                if (v_timer <= 0)
                {
                    v_timer = 1;

                    StopAllCoroutines();
                    // A positive axis value gives sign 1, which lowers index by one in Next.
                    StartCoroutine("Next", (int)Mathf.Sign(v));
                }
            }
            else v_timer = 0;


            if (Input.GetButtonDown("Action"))
            {
                StopAllCoroutines();
                StartCoroutine(Pause(true));
            }
        }
    }
}
