using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {


	private bool paused; //bool to check if we're paused or not

	private int index; //current index for moving around buttons

	private float v; //input in the vertical axis
	private float v_timer; //time before moving again

	private float h; //input in the horizontal axis

	private float volume; //audio volume level

	private bool wait; //are we currenty changing an option?

	public string greenlight_page; //URL to steam greenlight

	private CanvasGroup cg; //this menus CanvasGroup component
	public Text tip; //tip text

	public RectTransform[] btn; //all buttons
	public RectTransform t; //this menus RectTransform component
	public RectTransform frame; //the frame around the button we're currently at
	private Text[] btn_text; //all the text on the buttons
	private Image frame_image; //image component of the frame
	public Title title_script;

	void Start ()
	{
		//normal time scale
		Time.timeScale = 1;

		//index starts at count
		index = btn.Length;	

		//get components
		t = GetComponent<RectTransform>();
		cg = GetComponent<CanvasGroup>();

		//fully transparent so we cant see it
		cg.alpha = 0f;

		//get button texts
		btn_text = new Text[btn.Length];
		for(int i = 0; i < btn.Length; i ++)
		{
			btn_text[i] = btn[i].GetComponent<Text>();
		}

		//get and set audio volume, full until one is saved, as Title sets it
		volume = PlayerPrefs.GetFloat("Audio_Volume", 1f);
		AudioListener.volume = volume;

		//get frame image
		frame_image = frame.GetComponent<Image>();

		//not paused and not waiting at start
		UIM.paused = false;
		paused = false;
		wait = false;
	}

	public IEnumerator Pause(bool accept) //opening and closing the pause menu
	{
		// Index 2 opens the page directly without fading the menu or changing pause state, so it
		// returns before wait is set.
		if(index == 2)
		{
			SoundManager.PlaySound(1);
			Application.OpenURL(greenlight_page);
			yield break;
		}

		wait = true;

		//set frame as child of this menu
		frame.SetParent(t);

		//renable image type slicing to create a border effect
		frame_image.type = Image.Type.Sliced;

		//save the volume level
		PlayerPrefs.SetFloat("Audio_Volume", volume);

		//if we're not paused yet
		if(!paused)
		{
			//paused
			paused = true;

			//CanvasGroup alpha to full visiblity
			cg.alpha = 1f;

			//place frame in postion
			frame.localPosition = Vector2.zero;

			//and with zero size
			frame.sizeDelta = Vector2.zero;

			//starting index depends on whether the player died
			index = PlayerScript.dead ? 0 : -1;

			//stop all coroutines
			StopAllCoroutines();

			//and start next after 
			StartCoroutine("Next", -1);

			tip.text = "<size=18>ARROWS - NAVIGATION</size>\nZ - ACTION";

			wait = false;
		}
		else
		{
			SoundManager.PlaySound(1);

			//time counter
			float timer = 0f;

			//fade out
			while(timer < 2f)
			{
				//lerp frame back and shrink it
				frame.localPosition = Vector2.Lerp(frame.localPosition, Vector2.zero, Time.unscaledDeltaTime * 32f);
				frame.sizeDelta = Vector2.Lerp(frame.sizeDelta, Vector2.zero, Time.unscaledDeltaTime * 32f);

				timer += Time.unscaledDeltaTime * 5f;

				yield return null;
			}

			//and make menius fully transparent
			cg.alpha = 0f;

			CameraScript.cFar = Color.yellow/2f;
			CameraScript.shakeMgt = 2f;
			paused = false;

			// Accept runs only after the fade finishes, so the chosen index is read from the
			// closed menu.
			if(accept)
			{
				Accept();
			}
			else
			{
				wait = false;
			}
		}
	}

	//change cursor
	private IEnumerator Next(int sign)
	{
		// sign is subtracted, so Next(-1) moves index up by one and a positive vertical axis (up)
		// moves the highlight to the previous button.
		index -= sign;

		CameraScript.cFar *= 1.1f;

		SoundManager.PlaySound(2);

		//loop back around if necesary
		if(index > btn.Length - 1)
		{
			index = 0;
		}
		else if(index < 0)
		{
			index = btn.Length - 1;
		}

		//set the frame as child of the correct button
		frame.SetParent(btn[index]);

		//time counter
		float timer = 0f;
		// The frame eases toward its target for about one second of unscaled time (2 / 2 per
		// second), so it still animates when timeScale is zero.
		while(timer < 2f)
		{
			//lerp frame into place and change its horitonzal size
			frame.localPosition = Vector2.Lerp(frame.localPosition, new Vector2(0f, 2f), Time.unscaledDeltaTime * 32f);
			frame.sizeDelta = Vector2.Lerp(frame.sizeDelta, new Vector2(8f, 0), Time.unscaledDeltaTime * 32f);

			timer += Time.unscaledDeltaTime * 2f;
			yield return null;
		}
	}

	//decide what to do with the current selection
	void Accept()
	{
        //RESTART GAME
        if(index == 0)
        {
			title_script.StartCoroutine("Fade_Out", 2);
        }

        //SWITCH LEVELS
        if(index == 1)
        {
        	title_script.StartCoroutine("Fade_Out", 1);
        }

        //OPEN LINK
	    if(index == 2)
        {
            Application.OpenURL(greenlight_page);
        }

        //QUIT GAME
        if(index == 3)
        {
        	Application.Quit();
        }
        // Accept clears wait for every index, including ones with no matching action.
        wait = false;
	}

    void Update()
    {
		// While wait is set, all input is ignored until the running open, close or accept step
		// clears it.
		if(!wait)
		{

			//if we're paused
			if(paused)
			{
				//if we press the pause button
				if(Input.GetKeyDown(KeyCode.P))
				{
					//stop all coroutines and start the next, skipping the fade
					StopAllCoroutines();
					StartCoroutine("Next", 1);
				}

				//get vertical input
				v = Input.GetAxis("Vertical");

				//if moving down
				if(Input.GetKeyDown(KeyCode.DownArrow))
				{

				}

				//if moving up
				if(Input.GetKeyDown(KeyCode.UpArrow))
				{
					
				}

				//if moving vertically
				if(v != 0f)
				{
					//if time run out
					if(v_timer <= 0f)
					{
						//reset time
						v_timer = 1f;

						//skip fade on this time 
						StopAllCoroutines();
						StartCoroutine("Next", (int)Mathf.Sign(v));
					}
					else
					{
						//else subtract
						v_timer -= Time.unscaledDeltaTime * 5f;
					}
				}	
				else
				{
					//if we're not moving vertically, reset the timer
					v_timer = 0f;

					//and check for the action input
					if(Input.GetButtonDown("Action"))
					{
						//stop all coroutines, start pausing and accept
						StopAllCoroutines();
						StartCoroutine(Pause(true));
					}
				}
			}
			else
			{
				//if any key is pressed
				if(Input.anyKeyDown)
				{
				}					            
			}		           
		}		
	}
}
