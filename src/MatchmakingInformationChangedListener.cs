/// <summary>
/// Told when the matchmaking state changes (a search starts, progresses, connects, fails or is
/// left); it reads the current state from MultiplayerController.Instance.
/// </summary>
public interface MatchmakingInformationChangedListener
{
	void UpdateData_MatchmakingInformation();
}
