/*
 * Copies player progress between PlayerPrefs and the JSON file SD.dat in the persistent data
 * folder. Save gathers the Progress key, 54 Time/Rhombs pairs and 6 Speedrun times into a SaveData
 * and writes it. Load reads the file back into the same keys.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
class SaveData {
    public int p;
    /// <summary>
    /// These array sizes must match the loop counts in Save and Load, which are 54 and 6.
    /// </summary>
    public float[] t = new float[54];
    public int[] r = new int[54];
    public float[] s = new float[6];
}

static class DataManager {
    public static TextAsset textFile;

    public static void Save() {
        if (!File.Exists(Application.persistentDataPath + "/SD.dat")) {
			File.WriteAllText(Application.persistentDataPath + "/SD.dat", string.Empty);
        }

        FileStream file = File.Open(Application.persistentDataPath + "/SD.dat", FileMode.OpenOrCreate);

        SaveData data = new SaveData();
        data.p = PlayerPrefs.GetInt("Progress");
        string key;
        
        for (int i = 0; i < 54; i++){
            key = "Time" + i;
            data.t[i] = PlayerPrefs.GetFloat(key);
            key = "Rhombs" + i;
            data.r[i] = PlayerPrefs.GetInt(key);
        }

        for (int i = 0; i < 6; i++){
            key = "Speedrun" + i;
            data.s[i] = PlayerPrefs.GetFloat(key);
        }

        // The file is truncated before writing, so a shorter JSON leaves none of the old bytes
        // behind.
        file.SetLength(0);
        StreamWriter writer = new StreamWriter(file);
        writer.Write(JsonUtility.ToJson(data));
        writer.Close();
        Debug.Log("_ SAVED _");
    }

    public static void Load() {
        if (File.Exists(Application.persistentDataPath + "/SD.dat")) {
            FileStream file = File.Open(Application.persistentDataPath + "/SD.dat", FileMode.OpenOrCreate);
            StreamReader reader = new StreamReader(file);
            SaveData data;
            try {
                data = JsonUtility.FromJson<SaveData>(reader.ReadToEnd());
            } catch (System.ArgumentException) {
                data = null;
            }
            reader.Close();
            if (data == null || data.t == null || data.r == null || data.s == null) return;

            PlayerPrefs.SetInt("Progress", data.p);
            string key;
            for (int i = 0; i < 54; i++)
            {
                // Keys follow the same naming as in Save, for example Time0 and Rhombs0 for index
                // 0.
                key = "Time" + i;
                PlayerPrefs.SetFloat(key, data.t[i]);
                key = "Rhombs" + i;
                PlayerPrefs.SetInt(key, data.r[i]);
            }

            for (int i = 0; i < 6; i++)
            {
                key = "Speedrun" + i;
                PlayerPrefs.SetFloat(key, data.s[i]);
            }
            Debug.Log("_ LOADED _");
        }
    }
}
