/*
 * Each frame it sends the unscaled time to every shader as the global "uTime", and F5 switches the
 * fps component on or off.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour
{
	float unscaledTime;

	public FramesPerSecond fps;

	void Update()
	{
		if(unscaledTime > 2f*Mathf.PI)
		{
			unscaledTime -= 2f*Mathf.PI;
		}
		else
		{
			unscaledTime += Time.unscaledDeltaTime;
		}

		Shader.SetGlobalFloat("uTime", Time.unscaledTime);

		if(Input.GetKeyDown(KeyCode.F5))
		{
			fps.enabled = !fps.enabled;
		}
	}
}
