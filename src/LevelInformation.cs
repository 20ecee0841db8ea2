/*
 * Reads a level's best time from PlayerPrefs under "Time" plus the level number and formats it as
 * whole seconds and three-digit milliseconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelInformation : MonoBehaviour
{
    void Start()
    {
        
    }

    void GetSectionInformation()
    {
        
    }

    void GetLevelInformation(int levelNumber)
    {
        string timeKey = "Time" + levelNumber;
        float time = PlayerPrefs.GetFloat(timeKey);

        // A missing key reads as 0, which shows as no record.
        string record = (time != 0)? FormatTime(time) : "No Record";

        string collectables = string.Format(
            "{0}/{1}",
            3,
            9
            );

        string[] info = new string[4];
        info[2] = record;
        info[3] = collectables;
    }

    string FormatTime(float time)
    {
        string cTime;

        System.TimeSpan t = System.TimeSpan.FromSeconds(time);
        // For 65.25 s this gives "65:250"; minutes are not split out.
        cTime = string.Format(
            "{0}:{1:D3}",
            Mathf.FloorToInt((float)t.TotalSeconds),
            t.Milliseconds
            );

        return cTime;
    }
}
