using UnityEngine;
using System;

public static class Helper 
{
	//Unity 5 activation bug fix
	public static void Activate(GameObject o)
	{
		if(!o.activeInHierarchy){ o.SetActive(true); }
	}

	/// <summary>
	/// Sections hold nine indices: index 20 is section 2, spanning 18 to 26.
	/// </summary>
	public static int SectionIndex(int i)
	{
		int section = Mathf.FloorToInt(i/9f);
		return section;
	}

	public static int FirstSectionIndex(int i)
	{
		int section = Mathf.FloorToInt(i/9f) * 9;
		return section;
	}

	public static int LastSectionIndex(int i)
	{
		int section = (Mathf.FloorToInt(i/9f) * 9) + 8;
		return section;
	}

	/// <summary>
	/// Whole seconds, then milliseconds padded to three digits: 75.5 becomes "75:500".
	/// </summary>
	public static string FormatTime(float time)
	{
		string fTime;
		TimeSpan t = TimeSpan.FromMilliseconds(Math.Round(time * 1000.0));
		fTime = string.Format("{0}:{1:D3}", Mathf.FloorToInt((float)t.TotalSeconds), t.Milliseconds);
		return fTime;
	}

	/// <summary>
	/// Wraps past either end into 0 to max-1.
	/// </summary>
	public static int IntStep(int i, int sign, int max)
	{
		i += sign;
		if(i < 0){ i = max-1; }
		if(i >= max){ i = 0; }
		return i;
	}
}
