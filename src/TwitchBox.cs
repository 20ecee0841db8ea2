/*
 * Drives a Twitch login panel. Start collapses and hides the panel and copies each input field's
 * finished text into twitchIRC. Fading grows and fades the panel in and then makes it
 * interactable, or fades it out and loads scene 1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TwitchBox : MonoBehaviour
{
	public CanvasGroup cg;
	public TwitchIrc twitchIRC;
	public RectTransform t;
	bool wait;

	public InputField usernameIF;
	public InputField tokenIF;

	void UpdateUsername(InputField input)
	{
		if (input.text.Length > 0)
		{
			// The username is used as both the login name and the channel to join.
			twitchIRC.Username = input.text;
			twitchIRC.Channel = input.text;
		}
		else if (input.text.Length == 0)
		{
			twitchIRC.Channel = input.text; 
			twitchIRC.Username = input.text;
		}
	}

	void UpdateToken(InputField input)
	{
		if (input.text.Length > 0)
		{
			twitchIRC.OauthToken = input.text;
		}
		else if (input.text.Length == 0)
		{
			twitchIRC.OauthToken = input.text;
		}
	}

	void Start()
	{
		t.sizeDelta = new Vector2(t.sizeDelta.x, 0f);
		cg.alpha = 0f;
		
		cg.interactable = false;

		usernameIF.onEndEdit.AddListener(delegate {
			UpdateUsername(usernameIF);
		});

		tokenIF.onEndEdit.AddListener(delegate {
			UpdateToken(tokenIF);
		});
	}

	public void FadeIn()
	{
		StartCoroutine(Fading(true));
	}

	public void FadeOut()
	{
		StartCoroutine(Fading(false));
	}

	public IEnumerator Fading(bool fadeIn)
	{
		// wait drops any call made while a fade is still running, so a FadeOut issued during a
		// FadeIn does nothing.
		if(wait)
		{
			yield break;
		}

		wait = true;
		int alpha = fadeIn? 1: 0;
		while(cg.alpha != alpha)
		{
			cg.alpha = Mathf.MoveTowards(cg.alpha, alpha, Time.deltaTime * 4f);
			if(fadeIn)
			{
				// Lerp only approaches 256. At 60 fps the alpha reaches 1 after 15 frames, when
				// the height is about 226.
				t.sizeDelta = new Vector2(t.sizeDelta.x, Mathf.Lerp(t.sizeDelta.y, 256, Time.deltaTime * 8f) );
			}
			yield return null;
		}

		if(!fadeIn)
		{
			SceneManager.LoadScene(1);
		}
		else
		{
			cg.interactable = true;
		}
		wait = false;
	}
}
