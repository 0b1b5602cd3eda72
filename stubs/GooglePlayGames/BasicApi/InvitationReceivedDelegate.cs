// Stand-in for Google Play Games' GooglePlayGames.BasicApi.InvitationReceivedDelegate (an invitation arrived from another player).
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
