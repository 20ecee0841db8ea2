/*
 * Runs the menus, keeping one active and one previous menu in static fields and showing or hiding
 * them by starting a coroutine named Fading on each. While paused, it turns Escape, Action and the
 * movement axes into pause toggles and static events. In game, pausing also slows Time.timeScale
 * to 0.1, raises camera shake and changes the music pitch. A static waiting flag shows a spinning
 * loading icon and blocks input, then clears itself after a timeout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public bool inGame;
    public static bool pause, waiting;
    /// <summary>
    /// These are static, so other scripts and later scenes see the same menu state; Awake resets
    /// them each time a manager loads.
    /// </summary>
    public static MonoBehaviour activeUI, previousUI;
    public MonoBehaviour startUI;
    public MonoBehaviour[] extraMenus;

    public RectTransform l_transform;
    public CanvasGroup l_cg;

    /// <summary>
    /// Any script can set menuIndex; the next Update passes it to GetMenu and sets it back to -1.
    /// </summary>
    public static int menuIndex = -1;
    /// <summary>
    /// Raw axis values, refreshed only while paused with a menu open.
    /// </summary>
    public static float h, v;

    public delegate void AcceptDown();
    public static event AcceptDown OnAccept;

    public delegate void BackDown();
    public static event BackDown OnBack;

    public delegate void AxisStep(Vector2 dir);
    public static event AxisStep OnAxisStep;
    float h_delayStep = 0.05f, h_delayMin = 0.5f, h_delayMax = 1f;
    float v_delayStep = 0.05f, v_delayMin = 0.5f, v_delayMax = 1f;
    /// <summary>
    /// Held-direction repeat: axisDelayMax sets the first repeat gap, and each repeat shortens it
    /// by axisStep down to axisDelayMin.
    /// </summary>
    public float axisStep = 0.05f, axisDelayMin = 0.5f, axisDelayMax = 1f;
    float waitingOverdose, axisTimer, axisDelay;
    Vector2 axisDir, lastAxisDir;

    public static MenuStyle style;
    public MenuStyle defaultStyle;

    public void ResetDelayParameters ()
    {
        h_delayStep = 0.05f; h_delayMin = 0.5f; h_delayMax = 1f;    
        v_delayStep = 0.05f; v_delayMin = 0.5f; v_delayMax = 1f;
    }

    void Awake ()
    {
        if(inGame)
        {
            //using the camera in "more than 1" cam scenarión 
            GetComponent<Canvas>().worldCamera = Camera.main.transform.Find("UICam").GetComponent<Camera>();
        }
        // Statics survive scene loads, so without these resets a scene left paused would start
        // paused with time slowed.
        menuIndex = -1;
        Time.timeScale = 1f;
        UIM.paused = false;
        pause = false;
        waiting = false;
        style = defaultStyle;
        activeUI = startUI;
        if(l_cg)
        {
            l_cg.alpha = 0f;
        }
    }

    public void NextUI (MonoBehaviour nextUI)
    {
        // Only an active, enabled target is switched to; otherwise the call does nothing and
        // previousUI stays unchanged.
        if (nextUI.isActiveAndEnabled)
        {
            MonoBehaviour previous = activeUI;
            activeUI.StartCoroutine("Fading", false);
            activeUI = nextUI;
            activeUI.StartCoroutine("Fading", true);
            previousUI = previous;
        }
    }

    public void GoToLink(string link)
    {
         Application.OpenURL(link);
    }

    /// <summary>
    /// A valid extraMenus index opens that menu, -2 opens startUI, and any other value does
    /// nothing. If already paused, the current menu fades out first, unless -2 finds startUI open.
    /// </summary>
    public void GetMenu (int index)
    {
        // In game, opening a menu slows time to 0.1 and sets the shake and music pitch; the -2
        // branch leaves Time.timeScale as it is.
        if(index < extraMenus.Length && index >= 0)
        {
            if (pause)
            {
                activeUI.StartCoroutine("Fading", false);
            }
            else
            {
                pause = true;
            }
            if (inGame)
            {
                UIM.paused = true;
                Time.timeScale = 0.1f;

                CameraScript.shakeMgt = 2f;
                MusicBox.newPitch = -2f;
            }
            activeUI = extraMenus[index];
            activeUI.StartCoroutine("Fading", true);
        }
        else if(index == -2)
        {
            if (pause && activeUI != startUI)
            {
                activeUI.StartCoroutine("Fading", false);
            }
            pause = true;
            UIM.paused = pause;
            activeUI = startUI;
            activeUI.StartCoroutine("Fading", true);
        }
    }

    public void Unpause ()
    {
        // A dead player cannot unpause; instead the camera shakes, the music pitch drops and sound
        // 4 plays.
        if (!PlayerScript.dead)
        {
            activeUI.StartCoroutine("Fading", false);
            previousUI = null;
            if (inGame)
            {
                UIM.paused = false;
            }
            pause = false;
        }
        else
        {
            CameraScript.shakeMgt = 6f;
            MusicBox.newPitch = -0.5f;
            SoundManager.PlaySound(4);
        }
    }

    public void UnpauseAndLoad (int index)
    {
        //we are using the method unpause without call it.
        activeUI.StartCoroutine("Fading", false);
        previousUI = null;
        if (index == -1)
        {
            // -1 reloads the loaded level and -2 loads GameManager.sectionIndex * 9 + 2, so
            // section 1 gives scene 11; the camera's Fade_Out receives the scene number.
            Camera.main.SendMessage("Fade_Out", Application.loadedLevel);
        }
        else if (index == -2)
        {
            Camera.main.SendMessage("Fade_Out", GameManager.sectionIndex * 9 + 2);
        }
        else
        {
            Camera.main.SendMessage("Fade_Out", index);
        }
        // Index 1 also leaves speedrun mode.
        if (index == 1)
        {
            GameManager.speedrunMode = false;
            GameManager.speedrunIndex = 0;
        }
        //we remove the previous part.
        pause = false;
        if (inGame)
        {
            UIM.paused = false;
        }
    }

    public void PreviousUI()
    {
        if (previousUI != null)
        {
            if(previousUI.isActiveAndEnabled)
            {
                MonoBehaviour current = activeUI;
                activeUI.StartCoroutine("Fading", false);
                activeUI = previousUI;
                activeUI.StartCoroutine("Fading", true);
                // Swapping the two means a second PreviousUI call returns to the menu that was
                // active before the first call.
                previousUI = current;
            }
        }
    }

    public void Quit ()
    {
        // waiting shows the loading icon and blocks menu input during the half-second delay;
        // WaitForSeconds uses scaled time, so the delay lasts longer while time is slowed.
        waiting = true;
        StartCoroutine(QuitAfterDelay());
    }
    IEnumerator QuitAfterDelay ()
    {
        HeaderScript.startGlitch = 2;
        SoundManager.PlaySound(1);
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }

    void Update ()
    {
        //bool in order to change menu activeUI
        if(menuIndex != -1)
        {
            GetMenu(menuIndex);
            menuIndex = -1;
        }
        //send time shader for the tutorial.
        Shader.SetGlobalFloat("unscaledTime", Time.unscaledTime);
        if (l_transform && l_cg)
        {
            // The loading icon fades in or out in a tenth of a second and spins two turns per real
            // second while visible.
            l_cg.alpha = Mathf.MoveTowards(l_cg.alpha, waiting ? 1 : 0, Time.unscaledDeltaTime * 10f);
            if (l_cg.alpha > 0.01f)
            {
                l_transform.Rotate(Vector3.forward * 360f * Time.unscaledDeltaTime * 2f);
            }
        }
        if (!waiting)
        {
            if (Input.GetButtonDown("Escape"))
            {
                if (pause)
                {
                    // Escape first returns to startUI from any other menu; from startUI it
                    // unpauses, but only in game and with a living player.
                    if (activeUI != startUI)
                    {
                        NextUI(startUI);
                    }
                    else
                    {
                        if (!PlayerScript.dead && inGame)
                        {
                            activeUI.StartCoroutine("Fading", false);
                            previousUI = null;
                            pause = false;
                            if (inGame)
                            {
                                UIM.paused = false;
                            }
                        }
                        else
                        {
                            // Returning here also skips Action and axis handling for this frame.
                            return;
                        }
                    }
                }
                else
                {
                    pause = true;
                    if (inGame)
                    {
                        UIM.paused = true;
                        Time.timeScale = 0.1f;
                        MusicBox.newPitch = -0.5f;
                        CameraScript.shakeMgt *= 2f;
                        SoundManager.PlaySound(4);
                    }
                    // Escape reopens whichever menu was last active, not necessarily startUI.
                    activeUI.StartCoroutine("Fading", true);
                }
            }
            if (pause)
            {
                if (activeUI)
                {
                    if (Input.GetButtonDown("Action"))
                    {
                        if(OnAccept != null) { OnAccept(); }
                    }
                    h = Input.GetAxisRaw("Horizontal");
                    v = Input.GetAxisRaw("Vertical");

                    // Rounding each axis before normalising gives eight directions; a diagonal
                    // becomes about (0.71, 0.71).
                    axisDir = new Vector2(Mathf.RoundToInt(h), Mathf.RoundToInt(v)).normalized;
                    Debug.DrawRay(Vector3.zero, axisDir, Color.green);

                    // A new direction fires at once and arms the repeat timer; this includes
                    // Vector2.zero when the stick is released.
                    if (lastAxisDir != axisDir)
                    {
                        lastAxisDir = axisDir;
                        if (OnAxisStep != null) { OnAxisStep(axisDir); }
                        axisTimer = 1f;
                        axisDelay = axisDelayMax;
                    }
                    else if (axisDir.magnitude > 0.25f)
                    {
                        // The timer drops at 5 per real second, so the first repeat comes after
                        // 0.2 s. Each later gap is axisDelay / 5, with axisDelay falling by 0.05
                        // from 1 to 0.5, so under the default values the gaps shrink from 0.2 s to
                        // 0.1 s.
                        if (axisTimer <= 0f)
                        {
                            if (OnAxisStep != null) { OnAxisStep(axisDir); }
                            axisTimer = axisDelay;
                            axisDelay = Mathf.Clamp(axisDelay - axisStep, axisDelayMin, axisDelayMax);
                        }
                        else
                        {
                            axisTimer -= Time.unscaledDeltaTime * 5f;
                        }
                    }
                    else
                    {
                        axisTimer = 0f;
                        axisDelay = axisDelayMax;
                    }
                }
            }
            //when waiting
        }
        else
        {
            // The waiting flag clears itself after 2.5 s of scaled time, which is about 25 real
            // seconds while timeScale is 0.1.
            waitingOverdose += Time.deltaTime;
            if (waitingOverdose > 2.5f)
            {
                waiting = false;
                waitingOverdose = 0f;
            }
        }
    }
}
