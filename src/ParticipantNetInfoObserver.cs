/// <summary>
/// Told when a participant's measured lag, clock offset or frame rate changes; it reads the new
/// values from the participant.
/// </summary>
public interface ParticipantNetInfoObserver
{
	void OnParticipantNetInfoNotification();
}
