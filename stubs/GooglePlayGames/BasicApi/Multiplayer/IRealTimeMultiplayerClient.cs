// Stand-in for Google Play Games' GooglePlayGames.BasicApi.Multiplayer.IRealTimeMultiplayerClient (PlayGamesPlatform.Instance.RealTime).
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Fewer members than the plugin's interface: no ShowWaitingRoomUI, IsRoomConnected,
    /// GetInvitation, or offset/length send overloads.
    /// </summary>
    public interface IRealTimeMultiplayerClient
    {
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void GetAllInvitations(Action<Invitation[]> callback);
        void AcceptFromInbox(RealTimeMultiplayerListener listener);
        void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener);
        void DeclineInvitation(string invitationId);
        void SendMessageToAll(bool reliable, byte[] data);
        void SendMessage(bool reliable, string participantId, byte[] data);
        List<Participant> GetConnectedParticipants();
        Participant GetSelf();
        Participant GetParticipant(string participantId);
        void LeaveRoom();
    }
}
