/*
 * Shows a swipe hint and listens for horizontal swipes while enabled. Enabling subscribes to
 * SwipeDetection.hSwipe, cancels any swipe already in progress so an earlier press cannot trigger
 * it, and starts Show. Show picks Play, which fills from the left and reads "CONTINUE", or
 * PlayBack, which fills from the right and reads "RESTART", depending on reverse.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SwipeTip : MonoBehaviour
{
	public RectTransform t;
	public RectTransform tHandle;
	public Image maskImage;
	public Text tipText;
	public CanvasGroup cg;
	public bool reverse;

	float width;
	float value;

	public UnityEngine.Events.UnityEvent onSwipeLeft;
	public UnityEngine.Events.UnityEvent onSwipeRight;

	void OnEnable()
	{
		SwipeDetection.hSwipe += OnSwipe;
		SwipeDetection.instance.BreakSwipe();
		cg.alpha = 0f;
		value = 0f;
		StartCoroutine(Show());
	}

	void OnDisable()
	{
		SwipeDetection.hSwipe -= OnSwipe;
		SwipeDetection.instance.BreakSwipe();
	}

	void OnSwipe(int sign)
	{
		// Only one direction counts. Without reverse, only sign 1 fires onSwipeRight; with
		// reverse, only sign -1 fires onSwipeLeft.
		if( sign > 0 && !reverse)
		{
			onSwipeRight.Invoke();
		}
		else if(sign < 0 && reverse)
		{
			onSwipeLeft.Invoke();
		}
	}

	IEnumerator Show()
	{
		yield return new UnityEngine.WaitForEndOfFrame();

		if(!reverse)
		{
			yield return StartCoroutine(Play());
		}
		else
		{
			yield return StartCoroutine(PlayBack());
		}
	}

	IEnumerator Play()
	{
		width = t.sizeDelta.x;
		value = 0;
		maskImage.fillAmount = 0;
		maskImage.fillOrigin = (int)Image.OriginHorizontal.Left;

		tipText.text = "CONTINUE";

		cg.alpha = 1f;
		// Nothing in this loop changes cg.alpha, so it runs until the alpha is set to 0 elsewhere.
		// Lerp eases value toward 1: at 60 fps it moves from 0 to about 0.042 on the first frame.
		while(cg.alpha != 0)
		{
			value = Mathf.Lerp(value, 1f, Time.unscaledDeltaTime * 2.5f);
			maskImage.fillAmount = value;
			tHandle.anchoredPosition = new Vector2(value * width, tHandle.anchoredPosition.y);
			yield return null;
		}
	}

	IEnumerator PlayBack()
	{
		width = t.sizeDelta.x;
		value = 0f;
		maskImage.fillAmount = 0;
		maskImage.fillOrigin = (int)Image.OriginHorizontal.Right;
		tHandle.anchoredPosition = new Vector2(width, tHandle.anchoredPosition.y);

		tipText.text = "RESTART";

		cg.alpha = 1f;
		while(cg.alpha != 0)
		{
			value = Mathf.Lerp(value, 1f, Time.unscaledDeltaTime * 2.5f);
			maskImage.fillAmount = value;
			tHandle.anchoredPosition = new Vector2((1f - value)* width, tHandle.anchoredPosition.y);
			yield return null;
		}
	}
}
