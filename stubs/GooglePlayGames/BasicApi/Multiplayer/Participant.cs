// Stand-in for Google Play Games' GooglePlayGames.BasicApi.Multiplayer.Participant (a member of a real-time room).
namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Participant
    {
        public Participant(string displayName, string participantId)
        {
            DisplayName = displayName;
            ParticipantId = participantId;
        }

        public string DisplayName { get; private set; }
        public string ParticipantId { get; private set; }
    }
}
