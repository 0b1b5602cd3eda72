/// <summary>
/// Told when the number of pending game invitations changes.
/// </summary>
public interface GameInvitationsObserver
{
	void OnNotifyGameInviteUpdate();
}
