using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// The game's side of Steam: leaderboards shown on LeadersUI, section speedrun records and
/// achievements. Nothing reaches Steam unless SteamManager.Initialized.
/// </summary>
public class MySteam : MonoBehaviour
{
	public static MySteam instance;

	// 0 global, 1 around the player, 2 friends (LeadersUI.rangeNames).
	public int range;

	private string board;
	// Only the answer to the latest Find fills the cards.
	private int request;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Remembers the board for NewSectionSpeedrunRecord and, when LeadersUI is there, downloads one
	/// entry per card for the current range and hands them to its RefreshCards once they arrive.
	/// </summary>
	public void Find(string boardName)
	{
		board = boardName;
		if (!SteamManager.Initialized || !LeadersUI.instance)
		{
			return;
		}

		int count = LeadersUI.instance.cards.Length;
		int start = 1;
		int end = count;
		LeaderboardRange boardRange = LeaderboardRange.Global;
		if (range == 1)
		{
			// The player in the middle: -4..5 for ten cards.
			boardRange = LeaderboardRange.AroundUser;
			start = -(count - 1) / 2;
			end = count / 2;
		}
		else if (range == 2)
		{
			boardRange = LeaderboardRange.Friends;
		}

		request++;
		int requestId = request;
		SteamUserStats.DownloadScores(board, boardRange, start, end, entries => OnDownloaded(requestId, entries));
	}

	void OnDownloaded(int requestId, List<LeaderboardEntry> entries)
	{
		LeadersUI ui = LeadersUI.instance;
		if (requestId != request || !ui || !ui.gameObject.activeInHierarchy)
		{
			return;
		}

		List<PlayerCardInfo> infos = new List<PlayerCardInfo>();
		for (int i = 0; i < entries.Count; i++)
		{
			infos.Add(new PlayerCardInfo(entries[i].rank, entries[i].name, entries[i].time));
		}
		ui.StartCoroutine(ui.RefreshCards(infos));
	}

	/// <summary>
	/// Sends a section time in milliseconds to the board last found; Steam keeps it only if better.
	/// </summary>
	public void NewSectionSpeedrunRecord(int ms)
	{
		if (SteamManager.Initialized && board != null)
		{
			SteamUserStats.UploadScore(board, ms);
		}
	}

	public static void SetAchievement(string name)
	{
		if (SteamManager.Initialized)
		{
			SteamUserStats.SetAchievement(name);
		}
	}

	public static void ResetAllStats()
	{
		if (SteamManager.Initialized)
		{
			SteamUserStats.ResetAllStats();
		}
	}
}
