/*
 * Level grid. Start gathers every LevelScript beneath this object and caps the index at 53. Enter
 * locks each level above the saved PP value, selects the current level and shows its section info.
 * Next moves the index by one; when the new level is in another row of nine, it scrolls the grid 4
 * units per section before selecting it. NextEnd updates the MainMenuScript label over the
 * selected level and deselects the previous one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelSelectionScript : MonoBehaviour
{
    Transform t;
    Camera cam;
    MainMenuScript mm;
    public Transform[] sections;
    bool wait;
    public Text info;
    float y;
    int section_index;
    int index;
    int old_index;
    public LevelScript[] levels;
    int max;

    void Start()
    {
        t = transform;
        cam = Camera.main;
        mm = Camera.main.GetComponent<MainMenuScript>();

        levels = t.GetComponentsInChildren<LevelScript>();
        max = 53;
    }

    public void Accept()
    {
        // Each level is passed index + 1, which LevelScript uses as the scene to load.
        levels[index].Activate(index + 1);
    }

    public void Enter()
    {
        for (int i = 0; i < levels.Length; i++)
        {
            // Level i is locked when PP is below i, so PP 2 leaves levels 0 to 2 open.
            if (PlayerPrefs.GetInt("PP") < i)
            {
                levels[i].Locked(true);
            } else
            {
                levels[i].Locked(false);
            }
        }
        old_index = index;
        NextEnd();
        SectionInfo();
    }

    public void Exit()
    {
        levels[index].SelectOFF();
    }

    public void Next(bool up)
    {
        old_index = index;
        index += up ? 1 : -1;
        index = Mathf.Clamp(index, 0, max);
 
        // At either end, the clamp leaves index unchanged and nothing else happens.
        if (index == old_index)
        {
            return;
        }

        mm.Stop();

        // index / 9 is integer division, so indices 9 to 17 give y -4 and 18 to 26 give -8.
        y = Mathf.Floor(index / 9) *-4f;
        if (t.position.y != y)
        {
            StartCoroutine(UpdatePos(y));
        } else
        {
            NextEnd();
        }
    }
    
    void NextEnd()
    {
        string label = "LEVEL_#" + index.ToString();
        if (PlayerPrefs.GetInt("PP") < index)
        {
            label += ".!_locked";
        } else
        {
            label += ".Z-start";
        }
        Vector2 pos = cam.WorldToScreenPoint(levels[index].transform.position);
        mm.StartCoroutine("UpdateLabelText", label);
        mm.UpdateLabelPos(pos);
        levels[index].SelectON();
        // On Enter, old_index equals index, so nothing is deselected.
        if (old_index != index)
        {
            levels[old_index].SelectOFF();
        }
    }

    void SectionInfo()
    {
        section_index = Mathf.FloorToInt(index / 9);
        int sectionStart=section_index * 9;
        int finishedCount = 0;
        // Counts the section's levels at or below PP, giving a value from 0 to 9.
        for (int i = sectionStart; i < sectionStart + 9; i++)
        {
            if (i <= PlayerPrefs.GetInt("PP"))
            {
                finishedCount++;
            }
        }
        // The difficulty name is read from the parent object of the section's first level.
        string sectionText=section_index.ToString() + "_DIFFICULTY_<color=white>" + levels[sectionStart].transform.parent.name + "</color>\nPROGRESS_<color=white>" + finishedCount.ToString()+"/9</color>";
        info.text = sectionText;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.grey;
        for (int i = 0; i < levels.Length-1; i++)
        {
            Gizmos.DrawLine(levels[i].transform.position, levels[i + 1].transform.position);
        }
    }

    IEnumerator UpdatePos(float y)
    {
            // Holds MainMenuScript.wait during the scroll and shows a centred loading label until
            // NextEnd replaces it.
            MainMenuScript.wait = true;
        SectionInfo();
        Vector2 pos = new Vector2(Screen.width/2,Screen.height/2);
        string label = "loading";
        mm.StartCoroutine("UpdateLabelText", label);
        mm.UpdateLabelPos(pos);

        float speed = 15f;
        while (t.position.y != y)
        {
            t.position = new Vector3(t.position.x, Mathf.MoveTowards(t.position.y, y, Time.deltaTime * speed), t.position.z);
            // The scroll speed starts at 15 and eases toward 5, so the movement slows as it goes.
            speed = Mathf.Lerp(speed, 5f, Time.deltaTime*5f);
            yield return null;
        }
        NextEnd();
        MainMenuScript.wait = false;
    }
}
