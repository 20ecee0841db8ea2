using UnityEngine;

/// <summary>
/// One leaderboard entry: position, player name and time.
/// </summary>
public class PlayerCardInfo
{
	public int rank;
	public string name;
	public int time;

	public PlayerCardInfo(int r, string n, int t)
	{
		rank = r;
		name = n;
		time = t;
	}

	public PlayerCardInfo()
	{
		rank = 1;
		name = "Name";
		time = 1;
	}
}
