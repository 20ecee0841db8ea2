/*
 * Enables the listed effects only when the saved Quality is above 1. Each frame it eases overlay
 * intensity and glitch shake by player and pause state, using unscaled time.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraUI : MonoBehaviour
{
	public MonoBehaviour[] effects;

	public ScreenOverlay overlay;

	public AnalogGlitch glitch;

	private void Awake()
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, which turns every effect off.
		int quality = PlayerPrefs.GetInt("Quality");
		for (int i = 0; i < this.effects.Length; i++)
		{
			MonoBehaviour effect = this.effects[i];
			if (quality > 1)
			{
				effect.enabled = true;
			}
			else
			{
				effect.enabled = false;
			}
		}
	}

	private void Update()
	{
		if (PlayerScript.instance.s || PlayerScript.instance.rb.isKinematic || UIM.paused)
		{
			this.overlay.intensity = Mathf.Lerp(this.overlay.intensity, 0.5f, Time.unscaledDeltaTime * 4f);
		}
		else
		{
			this.overlay.intensity = Mathf.Lerp(this.overlay.intensity, 0.35f, Time.unscaledDeltaTime);
		}
		if (UIM.paused)
		{
			this.glitch.horizontalShake = Mathf.Lerp(this.glitch.horizontalShake, 0.1f, Time.unscaledDeltaTime);
		}
		else
		{
			this.glitch.horizontalShake = Mathf.Lerp(this.glitch.horizontalShake, 0f, Time.unscaledDeltaTime);
		}
	}
}
