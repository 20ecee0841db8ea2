// Stand-in of Steam for the game: SteamManager (Steam's client-side script, a running client while
// one is awake) and a small in-memory SteamUserStats (achievements and leaderboards). Nothing goes
// over a network; a download is answered from SteamManager.Update half a second later.
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// Stands for a running Steam client: Initialized is true while one is awake and enabled. Its Update
/// delivers the answers of SteamUserStats downloads, as the real one runs Steam's callbacks.
/// </summary>
public class SteamManager : MonoBehaviour
{
	public static bool Initialized { get; private set; }

	void Awake()
	{
		Initialized = true;
	}

	void OnEnable()
	{
		Initialized = true;
	}

	void OnDisable()
	{
		Initialized = false;
	}

	void OnDestroy()
	{
		Initialized = false;
	}

	void Update()
	{
		SteamUserStats.RunCallbacks();
	}
}

namespace Steamworks
{
	/// <summary>
	/// Which entries a download asks for: ranks start..end of the whole board, ranks around the player's
	/// (start and end are offsets from it), or the player's friends (here the player alone).
	/// </summary>
	public enum LeaderboardRange
	{
		Global,
		AroundUser,
		Friends
	}

	/// <summary>
	/// One downloaded entry: rank from 1, player name and time in milliseconds.
	/// </summary>
	public class LeaderboardEntry
	{
		public int rank;
		public string name;
		public int time;

		public LeaderboardEntry(int r, string n, int t)
		{
			rank = r;
			name = n;
			time = t;
		}
	}

	/// <summary>
	/// In-memory achievements and leaderboards of (player name, time in ms), ranked by time ascending;
	/// equal times keep the order in which they were reached.
	/// </summary>
	public static class SteamUserStats
	{
		/// <summary>The signed-in player's name; uploads and the around/friends ranges use it.</summary>
		public static string playerName = "Player";

		static HashSet<string> achievements = new HashSet<string>();
		static Dictionary<string, List<LeaderboardEntry>> boards = new Dictionary<string, List<LeaderboardEntry>>();

		class Pending
		{
			public float due;
			public List<LeaderboardEntry> entries;
			public Action<List<LeaderboardEntry>> done;
		}
		static List<Pending> pending = new List<Pending>();

		public static void SetAchievement(string name)
		{
			achievements.Add(name);
		}

		public static bool GetAchievement(string name)
		{
			return achievements.Contains(name);
		}

		/// <summary>Clears every achievement (the stand-in keeps no other stats); leaderboards stay.</summary>
		public static void ResetAllStats()
		{
			achievements.Clear();
		}

		/// <summary>
		/// Sends the player's time to the board; it is kept only when the player has none there yet or
		/// it is smaller than the one kept. Returns whether it was kept.
		/// </summary>
		public static bool UploadScore(string board, int time)
		{
			List<LeaderboardEntry> list = Board(board);
			int i = list.FindIndex(e => e.name == playerName);
			if (i >= 0)
			{
				if (time >= list[i].time)
				{
					return false;
				}
				list.RemoveAt(i);
			}
			// After the last entry with a time not greater, so equal times keep their order.
			int at = list.FindLastIndex(e => e.time <= time) + 1;
			list.Insert(at, new LeaderboardEntry(0, playerName, time));
			return true;
		}

		/// <summary>
		/// Asks for the board's entries in a range; done gets them, ranked, from SteamManager.Update
		/// once half a second has passed. Global: ranks start..end. AroundUser: ranks from the player's
		/// plus start to the player's plus end, none when the player has no time there. Friends: the player's
		/// entry alone, if any.
		/// </summary>
		public static void DownloadScores(string board, LeaderboardRange range, int start, int end, Action<List<LeaderboardEntry>> done)
		{
			List<LeaderboardEntry> list = Board(board);
			int mine = list.FindIndex(e => e.name == playerName) + 1;
			int first = start;
			int last = end;
			if (range == LeaderboardRange.AroundUser)
			{
				first = mine + start;
				last = mine + end;
			}
			else if (range == LeaderboardRange.Friends)
			{
				first = mine;
				last = mine;
			}

			List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
			if (range == LeaderboardRange.Global || mine > 0)
			{
				for (int rank = Mathf.Max(first, 1); rank <= Mathf.Min(last, list.Count); rank++)
				{
					LeaderboardEntry e = list[rank - 1];
					entries.Add(new LeaderboardEntry(rank, e.name, e.time));
				}
			}

			Pending p = new Pending();
			p.due = Time.unscaledTime + 0.5f;
			p.entries = entries;
			p.done = done;
			pending.Add(p);
		}

		/// <summary>Forgets every achievement, board and unanswered download; the settings go back to their defaults.</summary>
		public static void Reset()
		{
			achievements.Clear();
			boards.Clear();
			pending.Clear();
			playerName = "Player";
		}

		internal static void RunCallbacks()
		{
			for (int i = 0; i < pending.Count; i++)
			{
				Pending p = pending[i];
				if (Time.unscaledTime >= p.due)
				{
					pending.RemoveAt(i);
					i--;
					if (p.done != null)
					{
						p.done(p.entries);
					}
				}
			}
		}

		static List<LeaderboardEntry> Board(string board)
		{
			List<LeaderboardEntry> list;
			if (!boards.TryGetValue(board, out list))
			{
				list = new List<LeaderboardEntry>();
				boards[board] = list;
			}
			return list;
		}
	}
}
