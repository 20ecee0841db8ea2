/*
 * Level-select panel driven by UIManager events. Steps and accepts are handled only while this
 * panel is the active UI, nothing is waiting and no load has begun. Left and right move one level;
 * up and down jump nine levels to the start of a section. Each move points titleCamera at the
 * level and refreshes the labels from saved time and rhomb records. Accepting a level above saved
 * progress only glitches; otherwise the panel fades out and loads scene levelIndex + 2. Fading
 * holds UIManager.waiting so that only one fade runs at a time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class LevelSelection : MonoBehaviour
{
    public CanvasGroup cg;
    public Text levelLabel;
    public Text sectionLabel;
    public Text timeLabel;
    public Text timeLabel2;
    public Text rhombsLabel;
    public Text rhombsLabel2;
    int levelIndex = 0;
    public SectionScript titleCamera;
    bool off;
    /// <summary>
    /// Start replaces this value: 9 levels in demo builds and 54 otherwise.
    /// </summary>
    int levelsCount = 10;
    public MainMenuTip mmt;

    void Start()
    {
        cg.alpha = 0;
        levelIndex = 0;
        if(SectionScript.demo)
        {
            levelsCount=9;
        } else
        {
            levelsCount=54;
        }
    }

    void OnEnable()
    {
        UIManager.OnAccept += StartLevel;
        UIManager.OnAxisStep += NextLevel;
    }

    void OnDisable()
    {
        UIManager.OnAccept -= StartLevel;
        UIManager.OnAxisStep -= NextLevel;
    }

    void StartLevel()
    {
        if (UIManager.activeUI != this || UIManager.waiting || off)
        {
            return;
        }
        // Indices 0 up to the saved progress can start; with progress 3, index 4 is refused with a
        // glitch and an error sound.
        if (levelIndex > GameManager.progress)
        {
            TitleCamera.glitchMgt = 2f;
            HeaderScript.startGlitch = 1;
            SoundManager.PlaySound(4);
            return;
        }
        mmt.ForceOut();
        HeaderScript.startGlitch = 2;
        SoundManager.PlaySound(1);
        // Scene indices are offset by 2, so level 0 loads scene 2.
        StartCoroutine(LoadLevel(levelIndex + 2));
    }

    void NextLevel(Vector2 dir)
    {
        if (UIManager.activeUI != this || UIManager.waiting || off)
        {
            return;
        }
        if (dir == Vector2.right)
        {
            levelIndex++;
            // Stepping past either end undoes the step and returns without sound or refresh.
            if (levelIndex > levelsCount-1)
            {
                levelIndex--;
                return;
            }
            SoundManager.PlaySound(2);
            titleCamera.NextTarget(levelIndex,false);
            RefreshLevelInfo();
        } else if (dir == Vector2.left)
        { 
            levelIndex--;
            if (levelIndex < 0)
            {
                levelIndex++;
                return;
            }
            SoundManager.PlaySound(2);
            titleCamera.NextTarget(levelIndex, false);
            RefreshLevelInfo();
        } else if (dir == Vector2.down)
        {
            levelIndex -= 9;
            if (levelIndex < 0) { levelIndex += 9;
                return; }
            // Integer division snaps the index to a section start: from 12, up gives 21 and then
            // 18, and down gives 3 and then 0.
            levelIndex = Mathf.FloorToInt(levelIndex / 9) * 9;
            SoundManager.PlaySound(2);
            titleCamera.NextTarget(levelIndex, false);
            RefreshLevelInfo();
        }
        else if (dir == Vector2.up)
        {
            levelIndex += 9;
            if (levelIndex > levelsCount - 1) { levelIndex -= 9;
                return; }
            levelIndex = Mathf.FloorToInt(levelIndex / 9) * 9;
            SoundManager.PlaySound(2);
            titleCamera.NextTarget(levelIndex, false);
            RefreshLevelInfo();
        }
    }

    string FormatTime(float time)
    {
        TimeSpan t = TimeSpan.FromSeconds(time);
        // Whole seconds and milliseconds, so 65.5 s shows as 65:500.
        string txt = string.Format("{0:D2}:{1:D3}", (int)t.TotalSeconds, t.Milliseconds);
        return txt;
    }

    void RefreshLevelInfo()
    {
        levelLabel.text = Main.strings[17] + (levelIndex + 1).ToString();
        if (!SectionScript.demo)
        {
            // The section number is (9 + index) / 9 in integer division, so indices 0 to 8 show 1
            // and 9 to 17 show 2; the arrow hint appears only outside demo builds.
            sectionLabel.text = "<color=yellow>↑/↓</color> "+Main.strings[18] + Mathf.FloorToInt((9 + levelIndex) / 9).ToString();
        } else
        {
            sectionLabel.text = Main.strings[18] + Mathf.FloorToInt((9 + levelIndex) / 9).ToString();
        }

        timeLabel2.text = Main.strings[19];
        rhombsLabel2.text = Main.strings[20];

        string timeKey = "Time" + levelIndex;
        string rhombsKey = "Rhombs" + levelIndex;
        // A stored time of 0, which is also what a missing key returns, counts as no record.
        if (PlayerPrefs.GetFloat(timeKey) != 0)
        {
            timeLabel.text = FormatTime(PlayerPrefs.GetFloat(timeKey));
        } else
        {
            timeLabel.text = Main.strings[21].ToLower();
        }
        // Any positive stored rhomb count picks string 22; otherwise string 23 is used.
        rhombsLabel.text = PlayerPrefs.GetInt(rhombsKey) > 0 ? Main.strings[22].ToLower() : Main.strings[23].ToLower();
    }

    public IEnumerator LoadLevel(int index)
    {
        off = true;
        Coroutine fading = StartCoroutine(Fading(false));
        // Yielding on the fade coroutine holds the load until the panel is fully faded out.
        yield return fading;
        yield return new WaitForSeconds(2);
        SceneManager.LoadScene(index);
    }

    public IEnumerator Fading(bool on)
    {
        // Waits for any other fade to release UIManager.waiting, then holds it until this fade
        // ends.
        while (UIManager.waiting)
        {
            yield return null;
        }
        UIManager.waiting = true;
        int new_alpha = on ? 1 : 0;
        if (on)
        {
            //open levels
            if (!SectionScript.demo)
            {
                // Opening selects the saved progress, clamped to the last of 54 levels, or level 0
                // in demo builds.
                levelIndex =Mathf.Clamp(PlayerPrefs.GetInt("Progress"),0,53);
            }
            else
            {
                levelIndex = 0;
            }
            titleCamera.NextTarget(levelIndex, true);
            RefreshLevelInfo();
        }
        else
        {
            // Closing sends -1 to NextTarget instead of a level index.
            titleCamera.NextTarget(-1, true);
        }

        while (cg.alpha != new_alpha)
        {
            cg.alpha = Mathf.MoveTowards(cg.alpha, new_alpha, Time.deltaTime * 4f);
            yield return null;
        }
        // Waiting for the end of the frame keeps input blocked through the frame in which the fade
        // finished.
        yield return new WaitForEndOfFrame();
        UIManager.waiting = false;
    }
}
