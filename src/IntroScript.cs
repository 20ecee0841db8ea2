/*
 * Runs the startup splash sequence. Start hides the cursor in fullscreen (and shows it when
 * twitchRun is set) and writes default volumes for a fresh profile. It then either plays the intro
 * cards or goes straight to the next scene. Each card fades the camera background together with
 * the logo image or the info text in and out, holding for the card's delay. After the last card,
 * the static tablet flag picks scene 1 or 2, unless twitchRun is set, in which case the TwitchBox
 * fades in instead.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IntroScript : MonoBehaviour
{
    public static bool tablet;
    public TwitchBox tb;
    public static bool gameStarted;
    public IntroCard[] cards;
    public Image logoImage;
    public Text infoText;
    public Camera cam;
    public static bool twitchRun = false;
    private string warning = "<size=48>WARNING</size>\nIF YOU HAVE EPILEPSY OR HAVE HAD SEIZURES ETC.\nCONSULT A DOCTOR BEFORE PLAYING";
    public float speed = 4;

    void Awake()
    {

    }
    void Start()
    {
        Cursor.visible =! Screen.fullScreen;
        if(twitchRun)
        {
            Cursor.visible = true;
        }
        GameManager.progress = PlayerPrefs.GetInt("Progress");
        // Defaults are written when no progress is saved or when both stored volumes read 0, which
        // is also what PlayerPrefs returns for keys never set, so a player who muted both volumes
        // has them reset here.
        if (GameManager.progress == 0 || (PlayerPrefs.GetFloat("GlobalVolume") == 0 && PlayerPrefs.GetFloat("MusicVolume") == 0))
        {
            PlayerPrefs.SetFloat("GlobalVolume", 0.5f);
            PlayerPrefs.SetFloat("MusicVolume", 1.0f);
            MusicBox.musicVolume = 1;
            AudioListener.volume = 0.5f;
        }
        if (cards.Length > 0)
        {
           StartCoroutine(PlayIntro());
        }
        else
        {
        	if (!tablet)
        	{
	            // Scene 1 loads when tablet is false and scene 2 when it is true, the same choice
	            // PlayIntro makes after its last card.
	            SceneManager.LoadScene(1);
        	} else
        	{
	            SceneManager.LoadScene(2);
	        }
        }
    }

    public IEnumerator PlayIntro()
    {
        yield return new WaitForSeconds(0.5f);
        int i = 0;
        while(i < cards.Length)
        {
            if (cards[i].logo != null)
            {
                logoImage.sprite = cards[i].logo;
                
                float timer=0;
                // MoveTowards clamps exactly at 1, so the equality test ends the loop; with speed
                // 4 the fade-in takes about 0.25 s, and the fade-out below runs twice as fast,
                // about 0.125 s.
                while(timer!=1)
                {
                    timer=Mathf.MoveTowards(timer, 1f, Time.deltaTime * speed);
                    logoImage.color = new Color(1f, 1f, 1f, 1f * timer);
                    // Multiplying bg_color by timer takes the background from black up to the
                    // card's colour and back.
                    cam.backgroundColor = cards[i].bg_color * timer;
                    yield return null;
                }
                yield return new WaitForSeconds(cards[i].delay);
                while (timer != 0)
                {
                    timer=Mathf.MoveTowards(timer, 0f, Time.deltaTime * speed*2);
                    logoImage.color = new Color(1f, 1f, 1f, 1f * timer);
                    cam.backgroundColor = cards[i].bg_color * timer;
                    yield return null;
                }
            }
            else
            {
            // Cards without a logo fade infoText instead; the card's text field is not written
            // here, so the Text shows whatever it already holds.
            float timer=0;
                while(timer!=1)
                {
                    timer=Mathf.MoveTowards(timer,1f,Time.deltaTime*speed);
                    infoText.color=new Color(1f,1f,1f,1f*timer);
                    cam.backgroundColor = cards[i].bg_color * timer;
                    yield return null;
                }
                yield return new WaitForSeconds(cards[i].delay);
                while (timer != 0)
                {
                    timer=Mathf.MoveTowards(timer,0f,Time.deltaTime*speed*2);
                    infoText.color=new Color(1f,1f,1f,1f*timer);
                    cam.backgroundColor = cards[i].bg_color * timer;
                    yield return null;
                }
            }
            i++;
        }
        if(twitchRun==false)
        {
		    if (!tablet)
		    {
	            SceneManager.LoadScene(1);
		    } else
		    {
	            SceneManager.LoadScene(2);
		    }
        } else
        {
	        tb.FadeIn ();
        }
    }
}

[System.Serializable]
public class IntroCard
{
    public Sprite logo;
    public string text;
    public Color bg_color;
    public float delay = 1;
}
