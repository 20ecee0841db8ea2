/*
 * Skips the title fade on the first load and starts it on later loads.
 */
using UnityEngine;

public class Fenvotor_API : MonoBehaviour
{
	public Title title;
	public static bool once;

	private void Start()
	{
		if (!once)
		{
			once = true;
		}
		else
		{
			title.StartCoroutine("Fade_In");
		}
	}
}
