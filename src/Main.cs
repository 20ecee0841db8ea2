/*
 * Loads the Localization CSV on Awake and builds two lists row by row: englishStrings from the
 * English column, and strings from the chosen language, which falls back to English where a cell
 * is empty. ChangeLanguage rebuilds only strings, so Awake must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Main : MonoBehaviour {
    public static string[] languages = new string[6]{"English", "Русский", "Deutsch", "Español", "Français","Simple Chinese"};
    public static List<Dictionary<string, object>> data;
    public static List<string> englishStrings = new List<string>();
    public static List<string> strings = new List<string>();

    void Awake () {
        data = CSVReader.Read("Localization");
        englishStrings.Clear();
        strings.Clear();
        // The Language pref is read as an index into languages, and GetInt returns 0, English,
        // when the pref is unset.
        int languageIndex = PlayerPrefs.GetInt("Language");
        string language = languages[languageIndex];

        for (int i = 0; i < languages.Length; i++){
            if(language == languages[i]){
                break;
            }
            if(i == languages.Length-1 && language != languages[i]){
                language = "English";
                PlayerPrefs.SetString("Language", language);
            }
        }

        if(language == string.Empty){
            language = "English";
            PlayerPrefs.SetString("Language", language);
        }

        for (int i = 0; i < data.Count; i++){
			string en = data[i]["English"].ToString();
            englishStrings.Add(en);
            // Each row adds exactly one entry, so strings[i] and englishStrings[i] stay aligned
            // with CSV row i.
            if (language != languages[0]){
                string translated = data[i][language].ToString();
                if (translated != string.Empty){
                    strings.Add(translated);
                }
                else {
                    strings.Add(en);
                }
            } else {
                strings.Add(en);
            }
        }
    }

    public static void ChangeLanguage(){
        int languageIndex = PlayerPrefs.GetInt("Language");
        string language = languages[languageIndex];
        strings.Clear();

        for (int i = 0; i < data.Count; i++){
            // The fallback here comes from englishStrings, which Awake filled.
            string translated = data[i][language].ToString();
            if (translated != string.Empty){
                strings.Add(translated);
            }
            else {
                strings.Add(englishStrings[i]);
            }
        }
    }
}
