/*
 * Holds a rank, name and time. The parameterless constructor sets rank 1, name "Name" and time 1.
 */
using UnityEngine;

public class PlayerCardInfo
{
	public int rank;
	public string name;
	public int time;

	public PlayerCardInfo(int rank, string name, int time)
	{
		this.rank = rank;
		this.name = name;
		this.time = time;
	}

	public PlayerCardInfo()
	{
		rank = 1;
		name = "Name";
		time = 1;
	}
}
