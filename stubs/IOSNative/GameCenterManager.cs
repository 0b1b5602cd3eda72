// Stand-in for Stan's Assets IOS Native's GameCenterManager: Game Center sign-in, achievements and
// leaderboards. No Game Center: Init signs the local player in (id and alias from the environment
// variables LORDENOR_GAMECENTER_ID and LORDENOR_GAMECENTER_ALIAS, defaults "G:local" and the user
// name) and reports OnAuthFinished at the start of the next frame on the main thread. Reported
// achievements and scores are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public static class GameCenterManager
{
	public static event Action<SA.Common.Models.Result> OnAuthFinished;
	public static event Action<GK_LeaderboardResult> OnScoreSubmitted;

	static bool authenticating;
	static readonly Dictionary<string, float> achievements = new Dictionary<string, float>();
	static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

	static GameCenterManager()
	{
		Host.Resetting += () =>
		{
			OnAuthFinished = null;
			OnScoreSubmitted = null;
			authenticating = false;
			IsPlayerAuthenticated = false;
			Player = null;
			achievements.Clear();
			scores.Clear();
		};
	}

	public static bool IsPlayerAuthenticated { get; private set; }
	public static GK_Player Player { get; private set; }

	public static void Init()
	{
		if (IsPlayerAuthenticated || authenticating)
		{
			return;
		}
		authenticating = true;
		string id = Environment.GetEnvironmentVariable("LORDENOR_GAMECENTER_ID");
		string alias = Environment.GetEnvironmentVariable("LORDENOR_GAMECENTER_ALIAS");
		GK_Player player = new GK_Player(string.IsNullOrEmpty(id) ? "G:local" : id, string.IsNullOrEmpty(alias) ? Environment.UserName : alias);
		Host.Post(() =>
		{
			authenticating = false;
			Player = player;
			IsPlayerAuthenticated = true;
			if (OnAuthFinished != null)
			{
				OnAuthFinished(new SA.Common.Models.Result(true));
			}
		});
	}

	/// <summary>The signature is for a server check that nothing here makes; nothing is reported.</summary>
	public static void RetrievePlayerSignature()
	{
	}

	public static void ShowLeaderboards()
	{
		Debug.Log("[GameCenterManager] Leaderboards: " + scores.Count + " reported");
	}

	public static void ShowAchievements()
	{
		Debug.Log("[GameCenterManager] Achievements: " + achievements.Count + " reported");
	}

	/// <summary>Keeps the highest progress (percent) reported for the achievement.</summary>
	public static void SubmitAchievement(float percent, string achievementId)
	{
		if (!IsPlayerAuthenticated)
		{
			return;
		}
		float current;
		if (!achievements.TryGetValue(achievementId, out current) || percent > current)
		{
			achievements[achievementId] = percent;
		}
	}

	/// <summary>Keeps the best score for the leaderboard and reports OnScoreSubmitted next frame.</summary>
	public static void ReportScore(long score, string leaderboardId, long context)
	{
		bool succeeded = IsPlayerAuthenticated;
		if (succeeded)
		{
			long current;
			if (!scores.TryGetValue(leaderboardId, out current) || score > current)
			{
				scores[leaderboardId] = score;
			}
		}
		Host.Post(() =>
		{
			if (OnScoreSubmitted != null)
			{
				OnScoreSubmitted(new GK_LeaderboardResult(leaderboardId, succeeded));
			}
		});
	}
}
