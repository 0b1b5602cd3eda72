// Stand-in for Google's real-time multiplayer service (retired): a small TCP relay on this machine.
// It matches quick games by variant, carries invitations, and forwards room messages between the members.
// Frames: see RelayWire. RelayRealTimeClient starts one in-process when nothing answers on a loopback address,
// and a host or test may start one itself with RelayServer.Start(port), or where LORDENOR_RELAY points with StartAtSetting().
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GooglePlayGames.Relay
{
    /// <summary>
    /// Each connection gets its own reader thread, and every frame is handled under the one gate
    /// lock, so matching, invitations and rooms change one frame at a time. Writes to a socket take
    /// only that connection's own lock and swallow IO errors. A dead peer is therefore noticed only
    /// when its reader ends and LeaveAll runs.
    /// </summary>
    public sealed class RelayServer
    {
        sealed class Conn
        {
            public TcpClient client;
            public Stream stream;
            public readonly object writeLock = new object();
            public string playerId;
            public string name;
            public Room room;
            public bool waiting;
            public uint variant, minOpp, maxOpp;
            public int request;
        }

        sealed class Member
        {
            public Conn conn;
            public string id;
            public int request;
        }

        sealed class Room
        {
            public readonly List<Member> members = new List<Member>();
            public readonly List<Invite> pending = new List<Invite>();
            public Conn creator;
            public uint minOpp;
            public bool active;
        }

        sealed class Invite
        {
            public string id;
            public Room room;
            public Conn invitee;
        }

        readonly object gate = new object();
        readonly TcpListener listener;
        readonly List<Conn> conns = new List<Conn>();
        readonly Dictionary<uint, List<Conn>> waiting = new Dictionary<uint, List<Conn>>();
        readonly Dictionary<string, Invite> invites = new Dictionary<string, Invite>();
        int participantCounter, inviteCounter;
        bool stopped;

        public int Port { get; private set; }

        RelayServer(TcpListener listener)
        {
            this.listener = listener;
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port). Throws SocketException when the port is taken.</summary>
        public static RelayServer Start(int port)
        {
            return Start(IPAddress.Loopback, port);
        }

        /// <summary>Listens where LORDENOR_RELAY points (default 127.0.0.1:7790), as a relay of its own.</summary>
        public static RelayServer StartAtSetting()
        {
            string host;
            int port;
            RelayWire.Address(out host, out port);
            return Start(RelayWire.IsLoopback(host) ? IPAddress.Loopback : Dns.GetHostAddresses(host)[0], port);
        }

        static RelayServer Start(IPAddress address, int port)
        {
            TcpListener listener = new TcpListener(address, port);
            listener.Start();
            RelayServer server = new RelayServer(listener);
            Thread thread = new Thread(server.AcceptLoop);
            thread.IsBackground = true;
            thread.Name = "RelayServer accept";
            thread.Start();
            return server;
        }

        public void Stop()
        {
            List<Conn> open;
            lock (gate)
            {
                stopped = true;
                open = new List<Conn>(conns);
            }
            listener.Stop();
            foreach (Conn c in open)
                c.client.Dispose();
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                client.NoDelay = true;
                Conn conn = new Conn { client = client, stream = client.GetStream() };
                lock (gate)
                {
                    if (stopped)
                    {
                        client.Dispose();
                        return;
                    }
                    conns.Add(conn);
                }
                Thread thread = new Thread(() => ReadLoop(conn));
                thread.IsBackground = true;
                thread.Name = "RelayServer connection";
                thread.Start();
            }
        }

        void ReadLoop(Conn conn)
        {
            try
            {
                BinaryReader frame;
                while ((frame = RelayWire.ReadFrame(conn.stream)) != null)
                {
                    lock (gate)
                        Handle(conn, frame);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[RelayServer] dropping a connection: " + e.Message);
            }
            finally
            {
                lock (gate)
                {
                    LeaveAll(conn);
                    foreach (Invite invite in new List<Invite>(invites.Values))
                    {
                        if (invite.invitee == conn)
                            Decline(invite);
                    }
                    conns.Remove(conn);
                }
                conn.client.Dispose();
            }
        }

        void Handle(Conn conn, BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case RelayWire.Hello:
                    conn.playerId = r.ReadString();
                    conn.name = r.ReadString();
                    break;
                case RelayWire.Quick:
                {
                    int request = r.ReadInt32();
                    uint minOpp = r.ReadUInt32(), maxOpp = r.ReadUInt32(), variant = r.ReadUInt32();
                    if (Busy(conn))
                    {
                        SendFail(conn, request);
                        break;
                    }
                    conn.waiting = true;
                    conn.request = request;
                    conn.minOpp = minOpp;
                    conn.maxOpp = maxOpp;
                    conn.variant = variant;
                    List<Conn> queue;
                    if (!waiting.TryGetValue(variant, out queue))
                        waiting[variant] = queue = new List<Conn>();
                    queue.Add(conn);
                    Match(variant);
                    break;
                }
                case RelayWire.InviteRoom:
                {
                    int request = r.ReadInt32();
                    uint minOpp = r.ReadUInt32(), maxOpp = r.ReadUInt32(), variant = r.ReadUInt32();
                    // The variant read from an invitation frame is not used. Invitations go to
                    // every idle, logged-in connection, up to maxOpp, rather than to players the
                    // creator picks as in the real service.
                    CreateInvitationRoom(conn, request, minOpp, maxOpp);
                    break;
                }
                case RelayWire.Accept:
                {
                    int request = r.ReadInt32();
                    string id = r.ReadString();
                    Invite invite;
                    if (!invites.TryGetValue(id, out invite) || invite.invitee != conn || Busy(conn))
                    {
                        SendFail(conn, request);
                        break;
                    }
                    invites.Remove(id);
                    invite.room.pending.Remove(invite);
                    AddMember(invite.room, conn, request);
                    CheckInvitationRoom(invite.room);
                    break;
                }
                case RelayWire.Decline:
                {
                    Invite invite;
                    if (invites.TryGetValue(r.ReadString(), out invite) && invite.invitee == conn)
                        Decline(invite);
                    break;
                }
                case RelayWire.Leave:
                    LeaveAll(conn);
                    break;
                case RelayWire.Send:
                {
                    // Reliable and unreliable messages both travel over this TCP stream, so
                    // unreliable ones are never lost or reordered here, unlike the real-time
                    // service, where unreliable messages could be dropped.
                    bool reliable = r.ReadBoolean();
                    string target = r.ReadString();
                    byte[] data = RelayWire.ReadBytes(r);
                    Room room = conn.room;
                    if (room == null || !room.active)
                        break;
                    Member sender = room.members.Find(m => m.conn == conn);
                    byte[] frame = RelayWire.Frame(RelayWire.Data, w =>
                    {
                        w.Write(reliable);
                        w.Write(sender.id);
                        RelayWire.WriteBytes(w, data);
                    });
                    foreach (Member m in room.members)
                    {
                        if (m != sender && (target.Length == 0 || target == m.id))
                            Write(m.conn, frame);
                    }
                    break;
                }
                default:
                    throw new InvalidDataException("unknown frame type " + type);
            }
        }

        static bool Busy(Conn conn)
        {
            return conn.waiting || conn.room != null;
        }

        /// <summary>Forms rooms from the waiting players of a variant, oldest first, as soon as the oldest one's minimum is met.</summary>
        void Match(uint variant)
        {
            List<Conn> queue = waiting[variant];
            while (queue.Count > 0)
            {
                Conn first = queue[0];
                int need = (int)first.minOpp + 1;
                int cap = Math.Max(need, (int)first.maxOpp + 1);
                if (queue.Count < need)
                {
                    foreach (Conn c in queue)
                        SendProgress(c, c.request, 100f * queue.Count / need);
                    return;
                }
                int count = Math.Min(queue.Count, cap);
                Room room = new Room { active = true };
                foreach (Conn c in queue.GetRange(0, count))
                {
                    c.waiting = false;
                    AddMember(room, c, c.request);
                }
                queue.RemoveRange(0, count);
                Activate(room);
            }
        }

        void CreateInvitationRoom(Conn conn, int request, uint minOpp, uint maxOpp)
        {
            if (Busy(conn))
            {
                SendFail(conn, request);
                return;
            }
            Room room = new Room { creator = conn, minOpp = minOpp };
            foreach (Conn c in conns)
            {
                if (room.pending.Count >= Math.Max(1, (int)maxOpp))
                    break;
                if (c != conn && c.playerId != null && !Busy(c))
                {
                    Invite invite = new Invite { id = "inv" + (++inviteCounter).ToString("D6"), room = room, invitee = c };
                    room.pending.Add(invite);
                }
            }
            if (room.pending.Count == 0)
            {
                SendFail(conn, request);
                return;
            }
            AddMember(room, conn, request);
            foreach (Invite invite in room.pending)
            {
                invites[invite.id] = invite;
                Write(invite.invitee, RelayWire.Frame(RelayWire.Invited, w => w.Write(invite.id)));
            }
            SendProgress(conn, request, 100f / (room.pending.Count + 1));
        }

        void Decline(Invite invite)
        {
            invites.Remove(invite.id);
            invite.room.pending.Remove(invite);
            CheckInvitationRoom(invite.room);
        }

        /// <summary>An invitation room starts once every invitation is answered, or fails if too few accepted.</summary>
        void CheckInvitationRoom(Room room)
        {
            if (room.active || room.pending.Count > 0 || room.members.Count == 0)
                return;
            if (room.members.Count >= room.minOpp + 1)
            {
                room.active = true;
                Activate(room);
                return;
            }
            foreach (Member m in room.members)
            {
                m.conn.room = null;
                SendFail(m.conn, m.request);
            }
            room.members.Clear();
        }

        void AddMember(Room room, Conn conn, int request)
        {
            room.members.Add(new Member { conn = conn, id = "p" + (++participantCounter).ToString("D6"), request = request });
            conn.room = room;
        }

        /// <summary>Tells every member the room is connected before any of them can send into it.</summary>
        void Activate(Room room)
        {
            List<Member> sorted = new List<Member>(room.members);
            sorted.Sort((a, b) => string.CompareOrdinal(a.id, b.id));
            foreach (Member m in room.members)
            {
                Write(m.conn, RelayWire.Frame(RelayWire.Room, w =>
                {
                    w.Write(m.request);
                    w.Write(m.id);
                    w.Write(sorted.Count);
                    foreach (Member p in sorted)
                    {
                        w.Write(p.id);
                        w.Write(p.conn.name ?? p.id);
                    }
                }));
            }
        }

        void LeaveAll(Conn conn)
        {
            if (conn.waiting)
            {
                conn.waiting = false;
                waiting[conn.variant].Remove(conn);
            }
            Room room = conn.room;
            if (room == null)
                return;
            conn.room = null;
            Member leaver = room.members.Find(m => m.conn == conn);
            room.members.Remove(leaver);
            if (room.active)
            {
                byte[] frame = RelayWire.Frame(RelayWire.PeersGone, w =>
                {
                    w.Write(1);
                    w.Write(leaver.id);
                });
                foreach (Member m in room.members)
                    Write(m.conn, frame);
            }
            else if (conn == room.creator)
            {
                foreach (Invite invite in room.pending)
                {
                    invites.Remove(invite.id);
                    Write(invite.invitee, RelayWire.Frame(RelayWire.InviteGone, w => w.Write(invite.id)));
                }
                room.pending.Clear();
                foreach (Member m in room.members)
                {
                    m.conn.room = null;
                    SendFail(m.conn, m.request);
                }
                room.members.Clear();
            }
            else
            {
                CheckInvitationRoom(room);
            }
        }

        void SendFail(Conn conn, int request)
        {
            Write(conn, RelayWire.Frame(RelayWire.Fail, w => w.Write(request)));
        }

        void SendProgress(Conn conn, int request, float percent)
        {
            Write(conn, RelayWire.Frame(RelayWire.Progress, w =>
            {
                w.Write(request);
                w.Write(percent);
            }));
        }

        static void Write(Conn conn, byte[] frame)
        {
            lock (conn.writeLock)
            {
                try
                {
                    conn.stream.Write(frame, 0, frame.Length);
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }
    }
}
