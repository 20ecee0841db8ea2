/*
 * Static helpers that group indices into sections of nine, format seconds as a
 * seconds:milliseconds string, and step an index with wraparound.
 */
using UnityEngine;
using System;

public static class Helper 
{
	//Unity 5 activation bug fix
	public static void Activate(GameObject o)
	{
		if(!o.activeInHierarchy){ o.SetActive(true); }
	}

	public static int SectionIndex(int index)
	{
		int section = Mathf.FloorToInt(index/9f);
		return section;
	}

	public static int FirstSectionIndex(int index)
	{
		int firstIndex = Mathf.FloorToInt(index/9f) * 9;
		return firstIndex;
	}

	public static int LastSectionIndex(int index)
	{
		// For index 20, the section is 2, the first index is 18 and the last index is 26.
		int lastIndex = (Mathf.FloorToInt(index/9f) * 9) + 8;
		return lastIndex;
	}

	public static string FormatTime(float time)
	{
		string formatted;
		TimeSpan t = TimeSpan.FromMilliseconds(Math.Round(time * 1000.0));
		// A time of 65.4321 rounds to 65432 ms, and the output is "65:432".
		formatted = string.Format("{0}:{1:D3}", Mathf.FloorToInt((float)t.TotalSeconds), t.Milliseconds);
		return formatted;
	}

	public static int IntStep(int index, int sign, int max)
	{
		index += sign;
		// With max 5, stepping -1 from 0 gives 4, and stepping +1 from 4 gives 0.
		if(index < 0){ index = max-1; }
		if(index >= max){ index = 0; }
		return index;
	}
}
