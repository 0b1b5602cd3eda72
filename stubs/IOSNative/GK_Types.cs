// Stand-in for Stan's Assets IOS Native's Game Center types GK_Player (the signed-in player) and
// GK_LeaderboardResult (the outcome of a score report).
using UnityEngine;

public class GK_Player
{
	public GK_Player(string id, string alias)
	{
		Id = id;
		Alias = alias;
	}

	public string Id { get; private set; }
	public string Alias { get; private set; }
	/// <summary>No photo service: always null.</summary>
	public Texture2D BigPhoto { get { return null; } }
}

public class GK_LeaderboardResult : SA.Common.Models.Result
{
	public GK_LeaderboardResult(string leaderboardId, bool succeeded) : base(succeeded)
	{
		LeaderboardId = leaderboardId;
	}

	public string LeaderboardId { get; private set; }
}
