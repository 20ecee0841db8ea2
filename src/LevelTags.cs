/*
 * Shows a level's tag: an index text and two icons for target and keys. Refresh changes each part
 * only when it differs, while ShowTarget and ShowKeys reveal a hidden icon and flash the
 * background green. The colour then eases back to the one captured in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelTags : MonoBehaviour
{
    public Image imageBackground;
    public Text textIndex;
    public GameObject objTarget;
    public GameObject objKeys;

    private Color defaultColor;

    void Awake()
    {
        defaultColor = imageBackground.color;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        // Disabling stops the blink, so the colour is put back here rather than left green.
        imageBackground.color = defaultColor;
    }

    public void Refresh(string index, bool target, bool keys)
    {
        if (textIndex.text != index)
        {
            textIndex.text = index;
        }
        if (objTarget.activeSelf != target)
        {
            objTarget.SetActive(target);
        }
        if (objKeys.activeSelf != keys)
        {
            objKeys.SetActive(keys);
        }
    }

    public void ShowTarget()
    {
        if (!objTarget.activeSelf)
        {
            objTarget.SetActive(true);
            StopAllCoroutines();
            StartCoroutine( ColorBlink() );
        }
    }

    public void ShowKeys()
    {
        if (!objKeys.activeSelf)
        {
            objKeys.SetActive(true);
            StopAllCoroutines();
            StartCoroutine( ColorBlink() );
        }
    }

    private IEnumerator ColorBlink()
    {
        imageBackground.color = Color.green * .9f;
        float time = 0f;
        while (time < 1f)
        {
            // Each frame closes part of the gap; after one unscaled second the colour is set
            // exactly.
            imageBackground.color = Color.Lerp(imageBackground.color, defaultColor, Time.unscaledDeltaTime * 2f);
            time += Time.unscaledDeltaTime;
            yield return null;
        }
        imageBackground.color = defaultColor;
    }
}
