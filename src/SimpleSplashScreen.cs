/*
 * Fades a CanvasGroup in and out using unscaled time, so the fades still run when Time.timeScale
 * is 0. Awake hides the group; Show fades in at fadeSpeed.x per second, holds for showTime, then
 * fades out at fadeSpeed.y, while ShowAndStay only fades in.
 */
using UnityEngine;
using System.Collections;

public class SimpleSplashScreen : MonoBehaviour
{
	public CanvasGroup cg;
	public Vector2 fadeSpeed = new Vector2(1f, 2f);
	public float showTime = 2;

	#region MonoBehaviour
	void Awake()
	{
		cg.alpha = 0;
	}
	#endregion

	#region Public Methods
	public IEnumerator ShowAndStay ()
	{
		// MoveTowards lands exactly on the target, so this exact comparison ends the loop; with
		// fadeSpeed.x = 1, the fade-in takes about one second.
		while(cg.alpha != 1)
		{
			cg.alpha = Mathf.MoveTowards(cg.alpha, 1f, Time.unscaledDeltaTime * fadeSpeed.x);
			yield return null;
		}
	}

	public IEnumerator Show ()
	{
		while(cg.alpha != 1)
		{
			cg.alpha = Mathf.MoveTowards(cg.alpha, 1f, Time.unscaledDeltaTime * fadeSpeed.x);
			yield return null;
		}
		float uTime = 0f;
		while(uTime < showTime)
		{
			uTime += Time.unscaledDeltaTime;
			yield return null;
		}
		while(cg.alpha != 0)
		{
			cg.alpha = Mathf.MoveTowards(cg.alpha, 0f, Time.unscaledDeltaTime * fadeSpeed.y);
			yield return null;
		}
	}
	#endregion
}
