/*
 * In Awake, each configured line's Text takes its string from Main.strings by index and is
 * optionally upper-cased. With lineBreaks set, the string is first formatted with the platform
 * newline as argument {0}. FindAllTexts resizes the array to match the child Text components,
 * including inactive ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
  
public class LocalizeMe : MonoBehaviour 
{
	public LocalizeLine[] lines = new LocalizeLine[1];

	void Awake()
	{
		for(int i = 0; i < lines.Length; i++)
		{
			// An index of -1, the default, leaves the Text untouched.
			if(lines[i].index != -1)
			{
				string localized = Main.strings[lines[i].index];
				if(!lines[i].lineBreaks){ lines[i].text.text = lines[i].upper ? localized.ToUpper() : localized; }
				else{ lines[i].text.text = lines[i].upper ? string.Format(localized, Environment.NewLine).ToUpper() : string.Format(localized, Environment.NewLine); }
			}
		}
	}

	public void FindAllTexts()
	{
		var oldLines = new LocalizeLine[lines.Length];
		oldLines = lines;
		Text[] texts = GetComponentsInChildren<Text>(true);
		if(texts.Length == 0){ return; }
		// Existing entries are kept by position, so fewer child Texts than old entries drops the
		// trailing ones. New slots record the Text and its current text as the name.
		lines = new LocalizeLine[texts.Length];

		for(int i = 0; i < lines.Length; i++)
		{
			lines[i] = new LocalizeLine();
			if(i < oldLines.Length){ lines[i] = oldLines[i]; }
			else{ lines[i].text = texts[i]; lines[i].name = texts[i].text; }
		}
	}
}

[Serializable]
public class LocalizeLine
{
	public string name;
	public Text text;
	public bool lineBreaks;
	public bool upper;
	public int index = -1;
}
