/*
 * Fills the tip text from the localized string at localizationIndex, with {0} replaced by a
 * newline.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class TutorialTip : MonoBehaviour
{
	public Text tipText;
	public int localizationIndex = 33;

	private void Start()
	{
		tipText.text = string.Format(Main.strings[localizationIndex], Environment.NewLine);
	}
}
