/*
 * Sets scan-line jitter from a static amount that other code can raise. The amount decays at 2 per
 * second down to a floor of 0.25.
 */
using UnityEngine;

public class TitleCamera : MonoBehaviour
{
	public static float glitchMgt;
	public AnalogGlitch glitch;
	public Camera cam;

	private void Start()
	{
		glitchMgt = 0f;
		cam = GetComponent<Camera>();
	}

	private void Update()
	{
		if (glitchMgt > 0.25f)
		{
			glitchMgt -= Time.deltaTime * 2f;
		}
		else
		{
			glitchMgt = 0.25f;
		}
		glitch.scanLineJitter = glitchMgt;
	}
}
