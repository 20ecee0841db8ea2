/*
 * Runs a pause menu whose highlight frame is reparented onto one of the btn entries and animated
 * with unscaled time, so it keeps moving while the game is paused. Pause(false) shows the menu.
 * Update steps the selection through Next and confirms it through Pause(true), which shrinks the
 * frame, hides the menu and hands the chosen entry to Accept. Entry 2 is a volume slider: the
 * horizontal axis changes it, and Pause saves it to PlayerPrefs. While wait is set, Update ignores
 * input.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Menu2 : MonoBehaviour
{
	private float v;
	private float v_timer;
	private float h;
	private float volume;

	private int index = -1;
	private bool wait;
	private bool on;

	public CanvasGroup cg;
	public RectTransform[] btn;
	public RectTransform t;

	public RectTransform frame;

	private Text[] btn_text;
	private Image frame_image;

	void Awake ()
	{
		Time.timeScale = 1;
		
		// Leaves index out of range until Pause(false) sets it.
		index = btn.Length;
		cg.alpha = 0;
		on = false;
		
		btn_text = new Text[btn.Length];
		for(int i=0; i<btn.Length; i++) {
			btn_text[i] = btn[i].GetComponent<Text>();
		}

		volume = PlayerPrefs.GetFloat("Audio_Volume", 1f);
		AudioListener.volume = volume;

		frame_image = frame.GetComponent<Image>();

		wait = false;
	}

	public IEnumerator Pause(bool accept)
	{
		wait = true;

		frame.SetParent(t);

		if(!accept) {
			cg.alpha = 1;
			on = true;

			frame.localPosition = Vector2.zero;
			frame.sizeDelta = Vector2.zero;

			// Next(-1) then adds one, so a dead player starts on entry 1 and a living one on entry
			// 0.
			index = PlayerScript.dead ? 0 : -1;
			
			// Stops any running Next so two animations don't both move the frame.
			StopAllCoroutines();
			StartCoroutine("Next", -1);
			
			PlayerPrefs.SetFloat("Audio_Volume", volume);
			wait = false;
		}
		
		else {
			if(index == 2) {
				wait = false;
				yield break;
			}
			
			SoundManager.PlaySound(1);

			float timer = 0;
			// The timer gains 5 per unscaled second, so the shrink lasts about 0.4 s.
			while(timer < 2) {
				frame.localPosition = Vector2.Lerp(frame.localPosition, Vector2.zero, Time.unscaledDeltaTime * 10);
				frame.sizeDelta = Vector2.Lerp(frame.sizeDelta, Vector2.zero, Time.unscaledDeltaTime * 10);
				timer += Time.unscaledDeltaTime * 5;
				yield return null;
			}
			
			cg.alpha = 0;
			on = false;

			CameraScript.cFar = Color.yellow/2;
			CameraScript.shakeMgt = 2;
			
			PlayerPrefs.SetFloat("Audio_Volume", volume);
			if(accept) {
				Accept();
			}
			else {
				UIM.paused = false;
				wait = false;
			}
		}
	}
	
	IEnumerator Next(int sign)
	{
		SoundManager.PlaySound(2);

		// A positive axis moves up the list. With four buttons, index 0 and sign +1 gives -1,
		// which wraps to 3 below.
		index -= sign;

		CameraScript.cFar *= 1.1f;
		CameraScript.shakeMgt = 2;

		if(index > btn.Length-1) {
			index = 0;
		}
		else if(index < 0) {
			index = btn.Length-1;
		}

		// On the volume entry, the frame fills horizontally in proportion to volume.
		if(index == 2) {
			frame_image.type 		= Image.Type.Filled;
			frame_image.fillMethod 	= Image.FillMethod.Horizontal;
			frame_image.fillAmount 	= volume;
		}
		else {
			frame_image.type 		= Image.Type.Tiled;
		}

		frame.SetParent(btn[index]);
		float timer = 0;
		while(timer < 2 ) {
			frame.localPosition = Vector2.Lerp(frame.localPosition, new Vector2(0, 2), Time.unscaledDeltaTime * 10);
			frame.sizeDelta = Vector2.Lerp(frame.sizeDelta, new Vector2(8, 0), Time.unscaledDeltaTime * 10);
			// Gains 2 per second, so the move lasts about 1 s.
			timer += Time.unscaledDeltaTime * 2;
			yield return null;
		}
	}
	
	void Accept()
	{
		if(index == 0)  {
            UIM.paused = false;
		}
		if(index == 1) {
			// Passes the current level index, so this entry reloads the level.
			Camera.main.SendMessage("Fade_Out", Application.loadedLevel);
		}	
		if(index == 3) {
			int to = 1;
			Camera.main.SendMessage("Fade_Out", to);
		}
		
		wait = false;
	}
	
	void Update ()
	{
		// Input is ignored while the menu is hidden or a Pause call is running.
		if(!on || wait) return;

        if (UIM.paused)
        {
            // Vertical
            v = Input.GetAxis("Vertical");
            if (v != 0)
            {
                if (v_timer <= 0f)
                {
                    // A held axis steps once, then again after about 0.2 s while v_timer counts
                    // down at 5 per second.
                    v_timer = 1;
                    StopAllCoroutines();
                    StartCoroutine("Next", (int)Mathf.Sign(v));
                }
                else
                {
                    v_timer -= Time.unscaledDeltaTime * 5;
                }
            }
            else
            {
                v_timer = 0;
                // Confirming is disabled on the volume entry.
                if (Input.GetButtonDown("Action") && index != 2) {
                    StopAllCoroutines();
                    StartCoroutine(Pause(true));
                }
            }

            // Horizontal
            if (index == 2)
            {
                h = Input.GetAxis("Horizontal");
                if (h != 0)
                {
                    // Volume changes by 1 per unscaled second, clamped to 0–1.
                    volume = Mathf.Clamp01(volume + Mathf.Sign(h) * Time.unscaledDeltaTime);
                    frame_image.fillAmount = volume;
                    AudioListener.volume = volume;
                }
            }
        }
	}
}
