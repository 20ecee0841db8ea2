/*
 * Builds one card per track held by the MusicBox and lets the player browse, play and scrub those
 * tracks from a menu. Start spawns the cards under contentPanel and stores each card's label, fill
 * image and transform in parallel arrays that share mb.music's indexing. index is the highlighted
 * card and mb.current_index is the playing one. UIManager's accept and axis-step events drive
 * ChangeCard and NextCard, while LateUpdate animates progress and scrubbing each frame. Those
 * three act only while UIManager.activeUI is this and UIManager.waiting is false, and Fading shows
 * or hides the canvas group.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MusicUI : MonoBehaviour
{
    public CanvasGroup cg;
    public GameObject cardPrefab;
    public Image[] cardSliders;
    public Text[] cardLabels;
    public Transform[] cards;
    /// <summary>
    /// Highlighted card, which can differ from the playing track in mb.current_index until accept
    /// is pressed.
    /// </summary>
    public int index;
    public MusicBox mb;
    public Text copyrightText;
    public Transform copyright;
    public Transform contentPanel;

    void Start()
    {
        // Starts invisible; Fading(true) reveals the menu.
        cg.alpha = 0;

        // Requires a spawned MusicBox instance with exactly this name; if none exists, Find
        // returns null and the GetComponent call throws.
        mb = GameObject.Find("MusicBox(Clone)").GetComponent<MusicBox>();
        if (mb.music.Length > 0)
        {
            cardLabels = new Text[mb.music.Length];
            cardSliders = new Image[mb.music.Length];
            cards = new Transform[mb.music.Length];
            for (int i = 0; i < mb.music.Length; i++)
            {
                GameObject card = Instantiate(cardPrefab);
                cards[i] = card.transform;
                cards[i].SetParent(contentPanel);
                // SetParent keeps the card's world pose by default, so local position and scale
                // are reset to sit cleanly at the parent's origin.
                cards[i].localPosition = Vector3.zero;
                cards[i].localScale = Vector3.one;
                cardLabels[i] = card.GetComponentInChildren<Text>();
                cardLabels[i].text = mb.music[i].name;
                // The card prefab must contain a child named "Slider" with an Image, whose
                // fillAmount serves as the progress bar.
                cardSliders[i] = card.transform.Find("Slider").GetComponent<Image>();
                cardSliders[i].fillAmount = 0;
            }
            copyright.SetSiblingIndex(mb.music.Length);
        }

        // The highlight starts on whichever track is already playing.
        index = mb.current_index;
    }

    void OnEnable()
    {
        UIManager.OnAccept += ChangeCard;
        UIManager.OnAxisStep += NextCard;
    }

    void OnDisable()
    {
        UIManager.OnAccept -= ChangeCard;
        UIManager.OnAxisStep -= NextCard;
    }

    void ChangeCard()
    {
        if (UIManager.activeUI == this && !UIManager.waiting)
        {
            // Pressing accept on the track that is already playing does nothing, so it is not
            // restarted.
            if (index == mb.current_index)
            {
                return;
            }

            // Drops the highlighted card back to z 0 before it becomes the playing track.
            cards[index].localPosition = new Vector3(cards[index].localPosition.x, cards[index].localPosition.y, 0);
            mb.PlayTrack(index);
            CameraScript.shakeMgt = 4;
            for (int i = 0; i < mb.music.Length; i++)
            {
                // Every bar is cleared, and LateUpdate refills only the playing one.
                cardSliders[i].fillAmount = 0;
                // Colour rule shared with NextCard, LateUpdate and Fading: green for playing,
                // white for highlighted, grey otherwise. Every card except the highlighted one is
                // reset to z 0, so only the highlighted card stays lifted.
                if (i == mb.current_index)
                {
                    cardLabels[i].color = Color.green;
                    cards[i].localPosition = new Vector3(cards[i].localPosition.x, cards[i].localPosition.y, 0);
                }
                else if (i == index)
                {
                    cardLabels[i].color = Color.white;
                }
                else
                {
                    cards[i].localPosition = new Vector3(cards[i].localPosition.x, cards[i].localPosition.y, 0);
                    cardLabels[i].color = Color.grey;
                }
            }

            // Tracks 0 to 3 get one credit line and index 4 and above get the other; for example,
            // index 3 uses the first and index 4 the second.
            if (index < 4)
            {
                copyrightText.text = "<size=24>" + Main.strings[29] + "</size>\n<color=white>Kestrel Vane</color>";
            }
            else
            {
                copyrightText.text = "<size=24>" + Main.strings[29] + "</size>\n<color=white>Orin Dask</color>";
            }

            CameraScript.cFar = Color.green;
            SoundManager.PlaySound(2);
        }
    }

    void NextCard(Vector2 dir)
    {
        if (UIManager.activeUI == this && !UIManager.waiting)
        {
            int newIndex = index;
            // Up moves back and down moves forward, wrapping at both ends; with 6 tracks, up from
            // 0 gives 5 and down from 5 gives 0. Horizontal input returns here without sound,
            // because LateUpdate uses it for scrubbing.
            if (dir == Vector2.up)
            {
                newIndex--;
                if (newIndex < 0)
                    newIndex = mb.music.Length - 1;
            }
            else if (dir == Vector2.down)
            {
                newIndex++;
                if (newIndex >= mb.music.Length)
                    newIndex = 0;
            }
            else
            {
                return;
            }

            index = newIndex;
            for (int i = 0; i < mb.music.Length; i++)
            {
                if (i == mb.current_index)
                {
                    cardLabels[i].color = Color.green;
                    cards[i].localPosition = new Vector3(cards[i].localPosition.x, cards[i].localPosition.y, 0);
                }
                else if (i == index)
                {
                    cardLabels[i].color = Color.white;
                }
                else
                {
                    cards[i].localPosition = new Vector3(cards[i].localPosition.x, cards[i].localPosition.y, 0);
                    cardLabels[i].color = Color.grey;
                }
            }

            // Plays on every successful move, including wrap-arounds.
            SoundManager.PlaySound(0);

            if (index < 4)
            {
                copyrightText.text = "<size=24>" + Main.strings[29] + "</size>\n<color=white>Kestrel Vane</color>";
            }
            else
            {
                copyrightText.text = "<size=24>" + Main.strings[29] + "</size>\n<color=white>Orin Dask</color>";
            }
        }
    }

    void LateUpdate()
    {
        if (UIManager.activeUI == this && !UIManager.waiting)
        {
            for (int i = 0; i < mb.music.Length; i++)
            {
                if (i == mb.current_index)
                {
                    // Progress is playback time divided by clip length, clamped to 0 to 1; for
                    // example, 30 s into a 120 s track fills 0.25.
                    float clamped = Mathf.Clamp01(mb.a.time / mb.music[mb.current_index].length);
                    cardSliders[mb.current_index].fillAmount = clamped;
                }
                else
                {
                    cardSliders[i].fillAmount = 0;
                }
            }

            // Eases the highlighted card toward z -32 using unscaled time, so it still moves when
            // timeScale is 0. At 60 fps each frame closes about 13% (8/60) of the remaining gap.
            cards[index].localPosition = new Vector3(cards[index].localPosition.x, cards[index].localPosition.y, Mathf.Lerp(cards[index].localPosition.z, -32f, Time.unscaledDeltaTime * 8));

            if (index == mb.current_index)
            {
                // Past a 0.75 deadzone, the horizontal axis pauses the track and shifts its time
                // by h times length over 200 each frame. At full tilt on a 200 s clip, that is 1 s
                // per frame, clamped to between 0 and length minus 1.
                if (Mathf.Abs(UIManager.h) > 0.75f)
                {
                    if (mb.a.isPlaying)
                    {
                        // Pauses only once at the start of scrubbing, so the sound plays once per
                        // scrub.
                        mb.a.Pause();
                        SoundManager.PlaySound(0);
                    }
                    mb.a.time = Mathf.Clamp(mb.a.time + (UIManager.h * mb.a.clip.length / 200), 0, mb.a.clip.length - 1);
                }
                else if (!mb.a.isPlaying)
                {
                    Debug.Log("PLAY");
                    mb.a.Play();
                }
            }
            else
            {
                // When another card is highlighted and playback has stopped, this restarts the
                // audio and repaints the colours.
                if (!mb.a.isPlaying)
                {
                    mb.a.Play();
                    for (int i = 0; i < mb.music.Length; i++)
                    {
                        if (i == mb.current_index)
                        {
                            cardLabels[i].color = Color.green;
                            cards[i].localPosition = new Vector3(cards[i].localPosition.x, cards[i].localPosition.y, 0);
                        }
                        else if (i == index)
                        {
                            cardLabels[i].color = Color.white;
                        }
                        else
                        {
                            cards[i].localPosition = new Vector3(cards[i].localPosition.x, cards[i].localPosition.y, 0);
                            cardLabels[i].color = Color.grey;
                        }
                    }
                }
            }
        }
    }

    public IEnumerator Fading(bool on)
    {
        // Waits for any other transition holding UIManager.waiting before starting.
        while (UIManager.waiting)
        {
            yield return null;
        }

        // Colours are refreshed only when showing the menu, while the credit text below is
        // refreshed both ways.
        if (on)
        {
            for (int i = 0; i < mb.music.Length; i++)
            {
                if (i == mb.current_index)
                {
                    cardLabels[i].color = Color.green;
                    cards[i].localPosition = new Vector3(cards[i].localPosition.x, cards[i].localPosition.y, 0);
                }
                else if (i == index)
                {
                    cardLabels[i].color = Color.white;
                }
                else
                {
                    cards[i].localPosition = new Vector3(cards[i].localPosition.x, cards[i].localPosition.y, 0);
                    cardLabels[i].color = Color.grey;
                }
            }
        }

        if (index < 4)
        {
            copyrightText.text = "<size=24>"+ Main.strings[29] + "</size>\n<color=white>Kestrel Vane</color>";
        }
        else
        {
            copyrightText.text = "<size=24>" + Main.strings[29] + "</size>\n<color=white>Orin Dask</color>";
        }
        // Holds waiting for the rest of this frame, so the input and LateUpdate handlers ignore
        // input while alpha switches instantly.
        UIManager.waiting = true;

        int new_alpha = on ? 1 : 0;

        cg.alpha = new_alpha;
        yield return new WaitForEndOfFrame();

        UIManager.waiting = false;
    }
}
