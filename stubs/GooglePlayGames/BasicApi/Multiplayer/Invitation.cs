// Stand-in for Google Play Games' GooglePlayGames.BasicApi.Multiplayer.Invitation (an invitation to a real-time room).
namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
        public Invitation(string invitationId)
        {
            InvitationId = invitationId;
        }

        public string InvitationId { get; private set; }
    }
}
