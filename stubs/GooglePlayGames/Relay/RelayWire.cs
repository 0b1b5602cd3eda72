// Stand-in plumbing for Google's real-time multiplayer service: the frame format shared by RelayServer and RelayRealTimeClient.
// A frame is a little-endian int32 body length, then the body: one type byte and the fields (BinaryWriter encoding).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace GooglePlayGames.Relay
{
    internal static class RelayWire
    {
        // client -> relay
        public const byte Hello = 1;        // string playerId, string displayName
        public const byte Quick = 2;        // int request, uint minOpp, uint maxOpp, uint variant
        public const byte InviteRoom = 3;   // int request, uint minOpp, uint maxOpp, uint variant
        public const byte Accept = 4;       // int request, string invitationId
        public const byte Decline = 5;      // string invitationId
        public const byte Leave = 6;        // -
        public const byte Send = 7;         // bool reliable, string target ("" = all others), bytes data
        // relay -> client
        public const byte Progress = 20;    // int request, float percent
        public const byte Room = 21;        // int request, string selfId, int n, n x (string id, string name)
        public const byte Fail = 22;        // int request
        public const byte PeersGone = 23;   // int n, n x string id
        public const byte Data = 24;        // bool reliable, string senderId, bytes data
        public const byte Invited = 25;     // string invitationId
        public const byte InviteGone = 26;  // string invitationId

        public const int DefaultPort = 7790;

        /// <summary>LORDENOR_RELAY as "host:port" or "host" (default 127.0.0.1:7790).</summary>
        public static void Address(out string host, out int port)
        {
            string value = Environment.GetEnvironmentVariable("LORDENOR_RELAY");
            host = "127.0.0.1";
            port = DefaultPort;
            if (string.IsNullOrEmpty(value))
                return;
            int colon = value.LastIndexOf(':');
            if (colon < 0)
            {
                host = value;
                return;
            }
            if (colon > 0)
                host = value.Substring(0, colon);
            port = int.Parse(value.Substring(colon + 1));
        }

        public static bool IsLoopback(string host)
        {
            IPAddress address;
            return host == "localhost" || (IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address));
        }

        public static byte[] Frame(byte type, Action<BinaryWriter> fields)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write(0);
            writer.Write(type);
            if (fields != null)
                fields(writer);
            writer.Flush();
            byte[] frame = body.ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(frame, 0, 4), frame.Length - 4);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(frame, 0, 4);
            return frame;
        }

        public static void WriteBytes(BinaryWriter writer, byte[] data)
        {
            writer.Write(data.Length);
            writer.Write(data);
        }

        public static byte[] ReadBytes(BinaryReader reader)
        {
            return reader.ReadBytes(reader.ReadInt32());
        }

        /// <summary>Reads one frame body; null when the connection has closed.</summary>
        public static BinaryReader ReadFrame(Stream stream)
        {
            byte[] header = new byte[4];
            if (!ReadExactly(stream, header))
                return null;
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(header);
            byte[] body = new byte[BitConverter.ToInt32(header, 0)];
            if (!ReadExactly(stream, body))
                return null;
            return new BinaryReader(new MemoryStream(body));
        }

        static bool ReadExactly(Stream stream, byte[] buffer)
        {
            try
            {
                stream.ReadExactly(buffer, 0, buffer.Length);
                return true;
            }
            catch (EndOfStreamException) { return false; }
            catch (IOException) { return false; }
            catch (ObjectDisposedException) { return false; }
        }

        public static TcpClient Connect(string host, int port)
        {
            TcpClient client = new TcpClient();
            client.NoDelay = true;
            try
            {
                client.Connect(host, port);
            }
            catch
            {
                client.Dispose();
                throw;
            }
            return client;
        }
    }
}
