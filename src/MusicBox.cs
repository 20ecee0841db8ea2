/*
 * Plays background music through a static instance. Awake starts track 0 at pitch 0 and reads both
 * volumes from PlayerPrefs. ClipSwitcher moves to the next track, wrapping to 0, once the current
 * one is within a second of its end. The static newPitch and playCredits fields are one-shot
 * requests that Update applies and resets. Update also eases pitch, volume and the low-pass cutoff
 * toward targets set by the scene index and the pause or death state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using UnityEngine.SceneManagement;

public class MusicBox : MonoBehaviour {

    public static MusicBox instance;
    public AudioSource a;
    public AudioClip[] music;
    public static AudioLowPassFilter lowpass;
    /// <summary>
    /// A value of -1 means no request; any other value is clamped to 0–10 and applied once.
    /// </summary>
    public static float newPitch = -1;
    public int current_index = 0;
    public static float musicVolume;
    public int scene_index;

    public static bool playCredits;

    void Awake()
    {
        instance = this;
        current_index = 0;
        a.clip = music[current_index];
        a.Play();
        musicVolume = PlayerPrefs.GetFloat("MusicVolume");
        AudioListener.volume = PlayerPrefs.GetFloat("GlobalVolume");
        scene_index = SceneManager.GetActiveScene().buildIndex;
        newPitch = -1;
        lowpass = GetComponent<AudioLowPassFilter>();
        // Starting at pitch 0 lets Update ramp it toward 1, closing 5 × unscaled deltaTime of the
        // gap each frame.
        a.pitch = 0;
        StartCoroutine(ClipSwitcher());
    }

    void OnEnable () {
    }

    void OnDisable() {
    }

    public void OnNewScene (Scene s) {
        scene_index = SceneManager.GetActiveScene().buildIndex;
        Debug.Log(scene_index);

        // Build index 56 stops playback, and because ClipSwitcher only advances while a.isPlaying,
        // the music stays stopped.
        if (scene_index == 56)
        {
            a.Stop();
            Debug.Log("1 Stopped");
        }
    }
    
    IEnumerator ClipSwitcher () {
        while (true)
        {
            // A 180 s clip hands over at 179 s. PlayTrack starts the next clip at 1 s, so the
            // first and last second of each track are skipped.
            if(a.isPlaying && a.time >= (music[current_index].length - 1f))
            {
                int idx = current_index + 1;
                if (idx >= music.Length)
                    idx = 0;
                PlayTrack(idx);
            }
            yield return null;
        }
    }

    public void PlayTrack(int trackIndex)
    {
        a.pitch = 0f;
        a.clip = music[trackIndex];
        a.Play();
        a.time = 1;
        current_index = trackIndex;
    }

    /// <summary>
    /// Fades out at 2.5 per second (0.4 s from full volume), restarts the chosen clip from 0 and
    /// fades back to 1 at 1 per second. It runs on scaled time, so it stalls while Time.timeScale
    /// is 0.
    /// </summary>
    public IEnumerator SwitchTheDisk (int index) {
        SoundManager.PlaySound (1);

		while (a.volume > 0) {
			a.volume -= Time.deltaTime * 2.5f;
			yield return null;
		}

        a.time = 0;
        a.clip = music[index];
        a.Play();
        current_index = index;

        while (a.volume != 1) {
            a.volume = Mathf.MoveTowards(a.volume, 1, Time.deltaTime);
            yield return null;
        }
    }

    void Update()
    {
        if (MusicBox.newPitch != -1)
        {
            a.pitch = Mathf.Clamp(MusicBox.newPitch, 0, 10);
            MusicBox.newPitch = -1;
        }
        if (playCredits)
        {
            playCredits = false;
            a.clip = music[3];
            // Credits jump to the middle of track 3 and enter at pitch 0, so Update ramps the
            // pitch up.
            a.time = music[3].length * 0.5f;
            a.pitch = 0;
            a.Play();
            current_index = 3;
        }

        // Build indices 0 and 1 never duck; later scenes halve the volume and drop pitch to 0.75
        // while paused or dead. Unscaled time keeps the easing going when timeScale is 0.
        if (scene_index >= 2)
        {
            if (!UIM.paused && !PlayerScript.dead)
            {
                a.pitch = Mathf.Lerp(a.pitch, 1, Time.unscaledDeltaTime * 5);
                a.volume = Mathf.Lerp(a.volume, musicVolume, Time.unscaledDeltaTime * 5);

                // The cutoff follows the time scale: for example, a timeScale of 0.5 targets 11000
                // Hz, so slowed time sounds muffled.
                lowpass.cutoffFrequency = Mathf.Lerp(lowpass.cutoffFrequency, 22000 * Time.timeScale, Time.deltaTime * 10);
            }
            else
            {
                a.volume = Mathf.Lerp(a.volume, musicVolume / 2, Time.unscaledDeltaTime * 5);
                a.pitch = Mathf.Lerp(a.pitch, 0.75f, Time.unscaledDeltaTime * 5);
            }
        }
        else
        {
            a.volume = Mathf.Lerp(a.volume, musicVolume, Time.unscaledDeltaTime * 5);
            a.pitch = Mathf.Lerp(a.pitch, 1, Time.unscaledDeltaTime * 5);
        }
    }
}
