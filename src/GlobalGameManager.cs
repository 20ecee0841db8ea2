/*
 * Registers a persistent singleton, writes default settings when no progress is saved, then loads
 * data.
 */
using UnityEngine;

public class GlobalGameManager : MonoBehaviour
{
    public static GlobalGameManager instance;

    void Awake ()
    {
        instance = this;

        // GetInt also returns 0 for a missing key, so a first run wipes all prefs before the
        // defaults are written.
        if(PlayerPrefs.GetInt("Progress") == 0)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetFloat("MusicVolume", 0.5f);
            PlayerPrefs.SetFloat("GlobalVolume", 0.5f);
            PlayerPrefs.SetInt("Quality", 2);
            PlayerPrefs.SetFloat("Glitch", 1);
        }

		DontDestroyOnLoad(gameObject);
        DataManager.Load();
	}
}
