/*
 * Trigger zone that starts or stops the run timer when the player enters, shaking the camera,
 * tinting it green and playing a sound; the on latch lets it fire once until PlayerScript.restart
 * clears it.
 */
using UnityEngine;

public class BorderScript : MonoBehaviour
{
    public bool finish;
    private bool on;

    public delegate void BorderEvent();
    public static event BorderEvent onStart;

    void OnEnable()
    {
        PlayerScript.restart += Reset;
    }
    void OnDisable()
    {
        PlayerScript.restart -= Reset;
    }
    void Reset()
    {
        on = false;
    }

    void OnTriggerEnter2D(Collider2D c)
    {
        if (!on && c.CompareTag("Player"))
        {
            on = true;

            CameraScript.shakeMgt += 2f;
            CameraScript.cFar = Color.green*0.75f;
            SoundManager.PlaySound(4);

            // finish picks which static event fires and whether GameManager and UIM mark the timer
            // as running.
            if (finish)
            {
                if(onFinish != null) { onFinish(); }
                GameManager.timerStarted = false;
                UIM.started = false;
            }
            else
            {
                if (onStart != null) { onStart(); }
                GameManager.timerStarted = true;
                UIM.started = true;
            }
        }
    }

    public static event BorderEvent onFinish;
}
