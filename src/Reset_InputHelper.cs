/*
 * Turns the horizontal and vertical axes into discrete steps. When an axis passes ±0.5, the
 * stronger axis fires hStep or vStep with its rounded sign, then repeats every 0.25 unscaled
 * seconds while held. Returning to neutral clears the delay, so the next push fires at once.
 */
using UnityEngine;

public class Reset_InputHelper : MonoBehaviour
{
	public delegate void InputEventWithDir(int sign);
	public static event InputEventWithDir hStep, vStep;

	/// <summary>
	/// While true, axes are not read and no steps fire.
	/// </summary>
	public static bool wait;
	public float h, v;
	float axisTime;
	float axisDelay = 0.25f;

	void Awake()
	{
		wait = false;
	}

	void Update ()
	{
		if(!wait)
		{
			h = Input.GetAxisRaw("Horizontal");
			v = Input.GetAxisRaw("Vertical");

			if(h > 0.5f || h < -0.5f || v > 0.5f || v < -0.5f) //За стик
			{
				if(axisTime > 0)
				{
					axisTime -= Time.unscaledDeltaTime;
				}
				else
				{				
					if(Mathf.Abs(h) > Mathf.Abs(v))
					{
						if(hStep != null)
						{
							hStep(Mathf.RoundToInt(h));
						}
					}
					else
					{
						if(vStep != null)
						{
							vStep(Mathf.RoundToInt(v));
						}
					}

					axisTime = axisDelay;
				}
			}
			else //Нейтр.
			{
				if(axisTime != 0)
				{
					axisTime = 0;
				}
			}
		}
	}
}
