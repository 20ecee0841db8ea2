/*
 * Applies a new screen resolution or fullscreen flag through Unity's Screen API and logs each
 * change; SetNewResolution keeps the current fullscreen state.
 */
using UnityEngine;

public class Accepter : MonoBehaviour
{
    void Start()
    {
    }

    void SetNewResolution(Resolution newResolution)
    {
        Screen.SetResolution(newResolution.width, newResolution.height, Screen.fullScreen);
        Debug.Log("New Resolution Accepted");
    }

    void SetFullscreen (bool fullscreen)
    {
        Screen.fullScreen = fullscreen;
        Debug.Log("Done");
    }
}
