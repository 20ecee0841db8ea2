/*
 * On each enable, sets the title background's colors from dark and starts its glitch.
 */
using UnityEngine;

public class ChangeLogoColors : MonoBehaviour
{
	public bool dark;

	private void OnEnable()
	{
		TitleCameraBG.instance.ChangeColors(this.dark);
		TitleCameraBG.instance.StartGlitch(false, 0);
	}
}
