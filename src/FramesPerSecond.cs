/*
 * Shows a smoothed frame time and frame rate in the top-left corner on each GUI pass, using an
 * average that Update keeps.
 */
using UnityEngine;

public class FramesPerSecond : MonoBehaviour
{
	private float deltaTime = 0.0f;

    void Update()
    {
        // Exponential moving average: each frame moves the value 10% toward the latest unscaled
        // delta, so 0.02 and a new 0.03 give 0.021.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
 
        GUIStyle style = new GUIStyle();
 
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 60;
        style.normal.textColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string label = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, label, style);
    }
}
