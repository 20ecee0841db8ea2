using UnityEngine;

/// <summary>
/// An older speedrun kept across levels: index counts the levels still to play, final_time adds
/// up their times and section_index is the section it started from.
/// </summary>
public class SpeedrunScript : MonoBehaviour
{
	public static float final_time;
	public static int index;
	public static int section_index;
}
