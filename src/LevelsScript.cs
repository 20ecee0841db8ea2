/*
 * Runs the level select scene. It lays out the level transforms, opens and closes the camera
 * viewport as a widening strip, and moves the camera rig to the selected level with glitch and
 * shake effects. Horizontal input calls Next, which wraps the selection, swaps folder meshes,
 * tints by section and refreshes the LevelsMenuScript header. LevelsMenuScript starts Fade_Out by
 * name to close the viewport and load a scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Effects;

public class LevelsScript : MonoBehaviour {

	public GameObject lock_obj;
   
    public Transform[] sections;
    public Transform[] levels;
    public GlitchEffect glitch;
    public AnalogGlitch new_glitch;
    public Material glitch_mat;
    public Material levels_mat;


    Transform t;
    Transform parent_t;
    Transform target;

    public Color[] section_colors;
    /// <summary>
    /// Static, so the last selected level survives loading another scene; Start clamps it to at
    /// least 0.
    /// </summary>
    public static int old_level_index = -1;
    int level_index = -1;
    int section_index = 0;

    public Transform end_point;
    public Transform t_menu;
    public LevelsMenuScript menu;

    float shake_mgt = 0f;

    float h;
    float h_timer;

    Camera cam;

    public Mesh[] folder_meshes;

    [Range(1, 99)]
    public int maxAvailableLevels = 9;


    // Use this for initialization
    void Start()
    {
        t = transform;
        parent_t = t.parent;
        end_point = GameObject.Find("EndPoint").transform;

        old_level_index = Mathf.Max(old_level_index, 0);

        level_index = 0;
        cam = GetComponent<Camera>();

        // Rebuilds levels with nine slots per section, filled in hierarchy order with every
        // descendant of each section except the section itself.
        if (sections.Length > 0)
        {
            var count = sections.Length * 9;

            levels = new Transform[count];
            var index = 0;

            for (int i = 0; i < sections.Length; i++)
            {
                var childs = sections[i].GetComponentsInChildren<Transform>();

                for (int j = 0; j < childs.Length; j++)
                {
                    if (childs[j] != sections[i])
                    {
                        levels[index] = childs[j];
                        index++;
                    }
                }
            }
        }

        StartCoroutine(Fade_In());
    }

    IEnumerator Fade_In()
    {
        float x = 0.5f;

		float speed = 0.01f;

        // The viewport starts as a zero-width strip at the centre and widens both ways: the width
        // is (0.5 - x) * 2, so x 0.3 spans 0.3 to 0.7.
        cam.rect = new Rect(x, 0.25f, 0f, 0.5f);

        while (x != 0)
        {
            speed = Mathf.Lerp (speed, 5f, Time.unscaledDeltaTime * 5f);
			// MoveTowards lands exactly on 0, which ends the loop. Speed eases toward 5, so the
			// opening accelerates.
			x = Mathf.MoveTowards(x, 0f, Time.unscaledDeltaTime * speed);
            cam.rect = new Rect(x,  0.25f, (0.5f - x) * 2f , 0.5f);
            yield return null;
        }

        shake_mgt = 1f;

        // One below the saved level because Next(false) adds one back, which restores the
        // selection with all of Next's effects.
        level_index = old_level_index - 1;

        Next(false);
    }

    public IEnumerator Fade_Out(int index)
    {
        shake_mgt = 2f;
        // Pointing target at end_point makes Update pan the rig there while the viewport closes.
        target = end_point;
        float x = 0f;

		float speed = 0.01f;

        cam.rect = new Rect(x, 0.25f, 1f, 0.5f);

        yield return new WaitForSeconds(0.25f);

        while (x != 0.5) {

            speed = Mathf.Lerp (speed, 5f, Time.unscaledDeltaTime * 5f);
            x = Mathf.MoveTowards(x, 0.5f, Time.unscaledDeltaTime * speed);
            cam.rect = new Rect(x,  0.25f, (0.5f - x) * 2f, 0.5f);
            yield return null;
        }

        // Scene numbers past the build list fall back to scene 2.
        if (index >= SceneManager.sceneCountInBuildSettings) { index = 2; }

        Application.LoadLevel(index);
    }

    /// <summary>
    /// Steps right when left is false, wrapping within 0..maxAvailableLevels-1: with 9 levels,
    /// right from 8 gives 0 and left from 0 gives 8.
    /// </summary>
    void Next(bool left)
    {
        int check_index = level_index;

        if (!left)
        {
            check_index++;
        }
        else
        {
            check_index--;
        }

		if (check_index > maxAvailableLevels - 1) {
            check_index = 0;
        }
        else if (check_index < 0)
        {
			check_index = maxAvailableLevels - 1;
        }

        level_index = check_index;
        old_level_index = check_index;
        t_menu.position = levels[level_index].position + new Vector3(1.5f, 0, -1);

        if (level_index >= 36)
        {
            if (!lock_obj.activeInHierarchy)
            {
                lock_obj.SetActive(true);
            }

            lock_obj.transform.position = levels[level_index].position;
            
        }
        else
        {
            if (lock_obj.activeInHierarchy)
            {
                lock_obj.SetActive(false);
            }
        }

        // Nine levels per section, so level 20 gives section 2.
        section_index = Mathf.FloorToInt(level_index / 9f);

        // The previous target is laid flat at height and depth 0 and given folder_meshes[0] before
        // the new target gets folder_meshes[1].
        if (target)
        {
            target.localEulerAngles = Vector3.zero;
            target.localPosition = new Vector3(target.localPosition.x, 0f, 0f);
            target.GetComponent<MeshFilter>().mesh = folder_meshes[0];
        }

        if (section_index < section_colors.Length)
        {
            levels_mat.SetColor("_Near", section_colors[section_index]);
        }

        menu.RefreshHeader(level_index, section_index);
        target = levels[level_index];
        target.GetComponent<MeshFilter>().mesh = folder_meshes[1];
        
        cam.backgroundColor = Color.black;

        Shader.SetGlobalVector("_Player", target.position);

        SoundManager.PlaySound(0);
    }


    float shake_timer = 0f;

    // Update is called once per frame
    void Update()
    {
        t_menu.position = Vector3.Lerp(t_menu.position, levels[level_index].position + new Vector3(1.5f, 0.5f, -1), Time.deltaTime * 8f);

        // While a shake is active, the low-pass cutoff jumps randomly every frame and the strength
        // decays by 5 per second.
        if (shake_mgt > 0.01f)
        {
            if (MusicBox.lowpass)
            {
                MusicBox.lowpass.cutoffFrequency = Random.Range(50, 5000);
            }

            shake_mgt -= Time.deltaTime * 5;
        }
        else
        {
            shake_mgt = 0.01f;
            cam.backgroundColor = Color.Lerp(cam.backgroundColor, new Color(0.05f, 0.05f, 0.05f, 0f), Time.deltaTime);

            if (shake_timer > 0)
            {
                shake_timer -= Time.deltaTime;
            }
            else
            {
                // At rest, a new burst with strength 0.25 to 1.5 is scheduled every 1.5 to 7.5
                // seconds.
                shake_timer = Random.Range(1.5f, 7.5f);
                
                new_glitch.scanLineJitter++;
                shake_mgt = Random.Range(0.25f, 1.5f);
            }
        }

        glitch_mat.SetFloat("_Intensity", Random.Range(0f, shake_mgt));

        h = Input.GetAxis("Horizontal");

        if (h != 0f)
        {

            // Input acts only when the camera is within 0.8 of the target in x. h_timer rests at
            // 1, so the first push steps at once and holding repeats about every 0.1 s.
            if (target && Mathf.Abs(target.position.x - t.position.x) < 0.8f)
            {
                if (h_timer < 1f)
                {
                    h_timer += Time.deltaTime * 10f;
                }
                else
                {
                    if (h > 0)
                    {
                        Next(false);
                    }
                    else
                    {
                        Next(true);
                    }

                    h_timer = 0f;
                }

               
            }
            else
            {
                h_timer = 1f;
            }
        }
        else
        {
            h_timer = 1f;
        }

        t.localPosition = new Vector3(Random.Range(-shake_mgt, shake_mgt) / 10f, Random.Range(-shake_mgt, shake_mgt) / 18f, -2f);
        

        if (target)
        {


            // Scan-line jitter follows the rig's distance from the target, capped at 1.5, so
            // travel between levels glitches more.
            var jitter = Mathf.Clamp(Mathf.Abs(target.position.x - parent_t.position.x), 0f, 1.5f);
            new_glitch.scanLineJitter = Mathf.Lerp(new_glitch.scanLineJitter, jitter, Time.deltaTime * 10f);
            levels_mat.SetVector("_Target", target.position);

            var rot = Quaternion.LookRotation(target.position - t.position);
            t.rotation = Quaternion.Lerp(t.rotation, Quaternion.identity, Time.deltaTime * 5f);

            parent_t.position = Vector3.Lerp(parent_t.position, new Vector3(target.position.x, 0f, 0f), Time.deltaTime * 7.5f);


            // Within 0.4, the selected folder spins at 360 degrees per second and rises to 0.2.
            if (Mathf.Abs(target.position.x - t.position.x) < 0.4f)
            {
                target.Rotate(Vector3.up * 360f * Time.deltaTime);
                target.localPosition = new Vector3(target.localPosition.x, Mathf.Lerp(target.localPosition.y, 0.2f, Time.deltaTime * 5f), target.localPosition.z);
            }
        }
        else
        {
            parent_t.position = Vector3.Lerp(parent_t.position, Vector3.zero, Time.deltaTime * 2f);
        }
    }
}
