// Stand-in for Google Play Games' real-time multiplayer client (PlayGamesPlatform.Instance.RealTime), backed by RelayServer.
// It connects to LORDENOR_RELAY (default 127.0.0.1:7790) at sign-in, starting a relay in-process when nothing answers
// on a loopback address. Callbacks always arrive later on the game thread, from PlayGamesHelperObject's Update as the
// plugin delivers them, in the order the relay sent them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;
using UnityEngine;

namespace GooglePlayGames.Relay
{
    internal sealed class RelayRealTimeClient : IRealTimeMultiplayerClient
    {
        enum Phase { None, Waiting, Active }

        readonly PlayGamesPlatform platform;
        readonly object gate = new object();
        readonly object writeLock = new object();
        TcpClient socket;
        Phase phase;
        int request;
        TcpClient roomSocket;
        RealTimeMultiplayerListener listener;
        readonly List<Participant> participants = new List<Participant>();
        Participant self;
        readonly List<Invitation> invitations = new List<Invitation>();

        internal RelayRealTimeClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        /// <summary>Connects and says hello as the signed-in player; false when no relay can be reached.</summary>
        internal bool Connect()
        {
            lock (gate)
            {
                if (socket != null)
                    return true;
            }
            string host;
            int port;
            RelayWire.Address(out host, out port);
            TcpClient client;
            try
            {
                client = RelayWire.Connect(host, port);
            }
            catch (SocketException)
            {
                if (!RelayWire.IsLoopback(host))
                {
                    Debug.Log("[PlayGames] no real-time relay at " + host + ":" + port);
                    return false;
                }
                try
                {
                    RelayServer.Start(port);
                    Debug.Log("[PlayGames] started a real-time relay on 127.0.0.1:" + port);
                }
                catch (SocketException)
                {
                    // another device started it meanwhile
                }
                try
                {
                    client = RelayWire.Connect(host, port);
                }
                catch (SocketException e)
                {
                    Debug.Log("[PlayGames] cannot reach the real-time relay at " + host + ":" + port + ": " + e.Message);
                    return false;
                }
            }
            Stream clientStream = client.GetStream();
            lock (gate)
            {
                if (socket != null)
                {
                    client.Dispose();
                    return true;
                }
                socket = client;
            }
            string id = platform.localUser.id, name = platform.localUser.userName;
            Write(client, RelayWire.Frame(RelayWire.Hello, w =>
            {
                w.Write(id);
                w.Write(name);
            }));
            Thread thread = new Thread(() => ReadLoop(client, clientStream));
            thread.IsBackground = true;
            thread.Name = "PlayGames relay client";
            thread.Start();
            return true;
        }

        /// <summary>Drops the connection without callbacks (sign-out, host reset); the relay treats it as leaving.</summary>
        internal void Disconnect()
        {
            TcpClient old;
            lock (gate)
            {
                old = socket;
                socket = null;
                roomSocket = null;
                phase = Phase.None;
                listener = null;
                self = null;
                participants.Clear();
                invitations.Clear();
            }
            if (old != null)
                old.Dispose();
        }

        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Request(RelayWire.Quick, listener, (w, req) =>
            {
                w.Write(req);
                w.Write(minOpponents);
                w.Write(maxOpponents);
                w.Write(variant);
            });
        }

        /// <summary>No screen to pick from: every other signed-in, idle player on the relay is invited (up to maxOpponents).
        /// The room starts once all have answered and enough accepted; with nobody to invite it fails.</summary>
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Request(RelayWire.InviteRoom, listener, (w, req) =>
            {
                w.Write(req);
                w.Write(minOpponents);
                w.Write(maxOpponents);
                w.Write(variant);
            });
        }

        public void GetAllInvitations(Action<Invitation[]> callback)
        {
            Invitation[] all;
            lock (gate)
                all = invitations.ToArray();
            PlayGamesHelperObject.RunOnGameThread(() => callback(all));
        }

        /// <summary>No inbox to pick from: accepts the oldest pending invitation, or fails when there is none.</summary>
        public void AcceptFromInbox(RealTimeMultiplayerListener listener)
        {
            Invitation oldest = null;
            lock (gate)
            {
                if (invitations.Count > 0)
                    oldest = invitations[0];
            }
            if (oldest == null)
                PlayGamesHelperObject.RunOnGameThread(() => listener.OnRoomConnected(false));
            else
                AcceptInvitation(oldest.InvitationId, listener);
        }

        public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
        {
            lock (gate)
                invitations.RemoveAll(i => i.InvitationId == invitationId);
            Request(RelayWire.Accept, listener, (w, req) =>
            {
                w.Write(req);
                w.Write(invitationId);
            });
        }

        public void DeclineInvitation(string invitationId)
        {
            TcpClient s;
            lock (gate)
            {
                invitations.RemoveAll(i => i.InvitationId == invitationId);
                s = socket;
            }
            Write(s, RelayWire.Frame(RelayWire.Decline, w => w.Write(invitationId)));
        }

        public void SendMessageToAll(bool reliable, byte[] data)
        {
            Send(reliable, "", data);
        }

        public void SendMessage(bool reliable, string participantId, byte[] data)
        {
            Send(reliable, participantId, data);
        }

        public List<Participant> GetConnectedParticipants()
        {
            lock (gate)
                return new List<Participant>(participants);
        }

        public Participant GetSelf()
        {
            lock (gate)
                return self;
        }

        public Participant GetParticipant(string participantId)
        {
            lock (gate)
                return participants.Find(p => p.ParticipantId == participantId);
        }

        public void LeaveRoom()
        {
            RealTimeMultiplayerListener left;
            TcpClient s;
            lock (gate)
            {
                if (phase == Phase.None)
                    return;
                left = listener;
                s = roomSocket;
                EndRoom();
            }
            Write(s, RelayWire.Frame(RelayWire.Leave, null));
            PlayGamesHelperObject.RunOnGameThread(() => left.OnLeftRoom());
        }

        // ---- internals ----

        void Request(byte type, RealTimeMultiplayerListener newListener, Action<BinaryWriter, int> fields)
        {
            if (!platform.localUser.authenticated || !Connect())
            {
                PlayGamesHelperObject.RunOnGameThread(() => newListener.OnRoomConnected(false));
                return;
            }
            int req;
            TcpClient s;
            lock (gate)
            {
                if (phase != Phase.None || socket == null)
                {
                    // one room at a time: the room already in progress is left as it is
                    PlayGamesHelperObject.RunOnGameThread(() => newListener.OnRoomConnected(false));
                    return;
                }
                phase = Phase.Waiting;
                listener = newListener;
                req = ++request;
                s = roomSocket = socket;
            }
            Write(s, RelayWire.Frame(type, w => fields(w, req)));
        }

        void Send(bool reliable, string target, byte[] data)
        {
            TcpClient s;
            lock (gate)
            {
                if (phase != Phase.Active)
                    return;
                if (target.Length > 0 && (target == self.ParticipantId || participants.Find(p => p.ParticipantId == target) == null))
                    return;
                s = roomSocket;
            }
            Write(s, RelayWire.Frame(RelayWire.Send, w =>
            {
                w.Write(reliable);
                w.Write(target);
                RelayWire.WriteBytes(w, data);
            }));
        }

        void EndRoom()
        {
            phase = Phase.None;
            listener = null;
            roomSocket = null;
            self = null;
            participants.Clear();
        }

        void Write(TcpClient s, byte[] frame)
        {
            if (s == null)
                return;
            lock (writeLock)
            {
                try
                {
                    s.GetStream().Write(frame, 0, frame.Length);
                }
                catch (IOException) { }
                catch (InvalidOperationException) { }
            }
        }

        void ReadLoop(TcpClient s, Stream input)
        {
            try
            {
                BinaryReader r;
                while ((r = RelayWire.ReadFrame(input)) != null)
                    Receive(s, r);
            }
            catch (Exception e)
            {
                Debug.Log("[PlayGames] relay connection broken: " + e.Message);
            }
            lock (gate)
            {
                if (socket != s)
                    return; // closed on purpose
                socket = null;
                invitations.Clear();
            }
            s.Dispose();
            PlayGamesHelperObject.RunOnGameThread(() =>
            {
                RealTimeMultiplayerListener l;
                Phase was;
                lock (gate)
                {
                    if (roomSocket != s)
                        return;
                    l = listener;
                    was = phase;
                    EndRoom();
                }
                if (was == Phase.Waiting)
                    l.OnRoomConnected(false);
                else
                    l.OnLeftRoom();
            });
        }

        /// <summary>Runs on the reader thread; everything the game sees is queued for the game thread in arrival order.</summary>
        void Receive(TcpClient s, BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case RelayWire.Progress:
                {
                    int req = r.ReadInt32();
                    float percent = r.ReadSingle();
                    PlayGamesHelperObject.RunOnGameThread(() =>
                    {
                        RealTimeMultiplayerListener l = Current(s, Phase.Waiting, req);
                        if (l != null)
                            l.OnRoomSetupProgress(percent);
                    });
                    break;
                }
                case RelayWire.Room:
                {
                    int req = r.ReadInt32();
                    string selfId = r.ReadString();
                    int count = r.ReadInt32();
                    List<Participant> members = new List<Participant>();
                    for (int i = 0; i < count; i++)
                    {
                        string id = r.ReadString();
                        members.Add(new Participant(r.ReadString(), id));
                    }
                    members.Sort((a, b) => string.CompareOrdinal(a.ParticipantId, b.ParticipantId));
                    PlayGamesHelperObject.RunOnGameThread(() =>
                    {
                        RealTimeMultiplayerListener l;
                        lock (gate)
                        {
                            l = Current(s, Phase.Waiting, req);
                            if (l == null)
                                return;
                            phase = Phase.Active;
                            participants.Clear();
                            participants.AddRange(members);
                            self = members.Find(p => p.ParticipantId == selfId);
                        }
                        l.OnRoomConnected(true);
                    });
                    break;
                }
                case RelayWire.Fail:
                {
                    int req = r.ReadInt32();
                    PlayGamesHelperObject.RunOnGameThread(() =>
                    {
                        RealTimeMultiplayerListener l;
                        lock (gate)
                        {
                            l = Current(s, Phase.Waiting, req);
                            if (l == null)
                                return;
                            EndRoom();
                        }
                        l.OnRoomConnected(false);
                    });
                    break;
                }
                // Departures reach the game only through OnPeersDisconnected: nothing here calls
                // OnParticipantLeft or OnPeersConnected, which the plugin raises when a player
                // declines or leaves during room setup and when peers connect.
                case RelayWire.PeersGone:
                {
                    string[] ids = new string[r.ReadInt32()];
                    for (int i = 0; i < ids.Length; i++)
                        ids[i] = r.ReadString();
                    PlayGamesHelperObject.RunOnGameThread(() =>
                    {
                        RealTimeMultiplayerListener l;
                        lock (gate)
                        {
                            l = Current(s, Phase.Active, request);
                            if (l == null)
                                return;
                            participants.RemoveAll(p => Array.IndexOf(ids, p.ParticipantId) >= 0);
                        }
                        l.OnPeersDisconnected(ids);
                    });
                    break;
                }
                case RelayWire.Data:
                {
                    bool reliable = r.ReadBoolean();
                    string sender = r.ReadString();
                    byte[] data = RelayWire.ReadBytes(r);
                    PlayGamesHelperObject.RunOnGameThread(() =>
                    {
                        RealTimeMultiplayerListener l;
                        lock (gate)
                        {
                            l = Current(s, Phase.Active, request);
                            if (l == null || participants.Find(p => p.ParticipantId == sender) == null)
                                return;
                        }
                        l.OnRealTimeMessageReceived(reliable, sender, data);
                    });
                    break;
                }
                case RelayWire.Invited:
                {
                    Invitation invitation = new Invitation(r.ReadString());
                    lock (gate)
                        invitations.Add(invitation);
                    PlayGamesHelperObject.RunOnGameThread(() =>
                    {
                        lock (gate)
                        {
                            if (socket != s)
                                return;
                        }
                        // shouldAutoAccept is always false in this stub, whereas the plugin passes
                        // true when the player already accepted the invitation from its
                        // notification.
                        if (platform.InvitationDelegate != null)
                            platform.InvitationDelegate(invitation, false);
                    });
                    break;
                }
                case RelayWire.InviteGone:
                {
                    string id = r.ReadString();
                    lock (gate)
                        invitations.RemoveAll(i => i.InvitationId == id);
                    break;
                }
            }
        }

        /// <summary>The listener if the room request made on socket s (number req) is still the current one in that phase.</summary>
        RealTimeMultiplayerListener Current(TcpClient s, Phase wanted, int req)
        {
            lock (gate)
            {
                if (roomSocket != s || phase != wanted || request != req)
                    return null;
                return listener;
            }
        }
    }
}
