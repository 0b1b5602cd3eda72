/*
 * A ScriptableObject made from the editor's Create menu; its public string fields hold the ids and
 * are filled in the Inspector of each asset, and the code only stores them.
 */
using UnityEngine;

/// <summary>
/// Platform ids of the achievements and leaderboards; one asset per platform, since each store
/// gives its own ids.
/// </summary>
[CreateAssetMenu(fileName = "Achievements Leaderboard Settings", menuName = "Taldeto Settings/Achievements Leaderboard Settings")]
public class AchievementsLeaderboardSettings : ScriptableObject
{
	public string Achievements_Welcome;

	/// <summary>
	/// Each match-count tier has one field per fighter, listed in the same order in all three
	/// tiers, so a new fighter needs a field in every tier.
	/// </summary>
	public string Achievements_5Matches_Prometheus;
	public string Achievements_5Matches_Triton;
	public string Achievements_5Matches_Atlas;
	public string Achievements_5Matches_Theia;
	public string Achievements_5Matches_Kratos;

	public string Achievements_20Matches_Prometheus;
	public string Achievements_20Matches_Triton;
	public string Achievements_20Matches_Atlas;
	public string Achievements_20Matches_Theia;
	public string Achievements_20Matches_Kratos;

	public string Achievements_50Matches_Prometheus;
	public string Achievements_50Matches_Triton;
	public string Achievements_50Matches_Atlas;
	public string Achievements_50Matches_Theia;
	public string Achievements_50Matches_Kratos;

	/// <summary>
	/// The number in each name is the player level the achievement belongs to.
	/// </summary>
	public string Achievements_PlayerLvl_2;
	public string Achievements_PlayerLvl_5;
	public string Achievements_PlayerLvl_10;
	public string Achievements_PlayerLvl_20;
	public string Achievements_PlayerLvl_40;
	public string Achievements_PlayerLvl_80;

	public string LeaderboardID_XP;
	public string LeaderboardID_MatchesPlayed;
	public string LeaderboardID_Eliminations;
}
