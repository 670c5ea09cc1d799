// Stand-in for SQL Server: answers the TDS login (PRELOGIN, then LOGIN7) on 127.0.0.1 and does
// nothing beyond it. It accepts only the login and password it was started with.
// Usage: SqlServer.exe login password [port]   (port 1433 unless given)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Accepts TCP clients on the loopback address and serves each on a background thread, reading
    /// TDS packets by their 8-byte header, whose bytes 2 and 3 give the whole packet length, header
    /// included. A PRELOGIN gets a fixed option list, and a LOGIN7 gets a LOGINACK, or error 18456
    /// when its user name or unscrambled password differs from the pair given at start; either
    /// reply ends with a DONE token. A client's stream closing or an IOException ends that client
    /// only.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 2 ? int.Parse(args[2]) : 1433);
            listener.Start();
            Console.WriteLine("Listening on " + listener.LocalEndpoint);
            Accept(listener, args[0], args[1]);
        }

        // Serves each connection to the started listener on its own thread.
        public static void Accept(TcpListener listener, string login, string password)
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, login, password)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client, string login, string password)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    byte[] header;
                    while ((header = ReadExactly(stream, 8)) != null)
                    {
                        byte[] payload = ReadExactly(stream, (header[2] << 8 | header[3]) - 8);
                        if (header[0] == 0x12)
                            Send(stream, PreloginReply());
                        else if (header[0] == 0x10 && payload != null)
                            Send(stream, LoginReply(payload, login, password));
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return null;
            return buffer;
        }

        // One reply packet: type 0x04, last of its message, length big-endian, packet id 1.
        static void Send(Stream stream, byte[] payload)
        {
            byte[] packet = new byte[payload.Length + 8];
            packet[0] = 0x04;
            packet[1] = 0x01;
            packet[2] = (byte)(packet.Length >> 8);
            packet[3] = (byte)packet.Length;
            packet[6] = 1;
            payload.CopyTo(packet, 8);
            stream.Write(packet, 0, packet.Length);
        }

        // VERSION 15.0.2000, ENCRYPTION not supported, INSTOPT, THREADID and MARS off.
        static byte[] PreloginReply()
        {
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            MemoryStream table = new MemoryStream(), data = new MemoryStream();
            int dataStart = options.Length * 5 + 1;
            for (int token = 0; token < options.Length; ++token)
            {
                int offset = dataStart + (int)data.Length;
                table.Write(new byte[] { (byte)token, (byte)(offset >> 8), (byte)offset, 0, (byte)options[token].Length }, 0, 5);
                data.Write(options[token], 0, options[token].Length);
            }
            table.WriteByte(0xFF);
            data.WriteTo(table);
            return table.ToArray();
        }

        static byte[] LoginReply(byte[] login7, string login, string password)
        {
            string user = ReadLoginString(login7, 40, false);
            bool accepted = user == login && ReadLoginString(login7, 44, true) == password;
            MemoryStream reply = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(reply);
            if (accepted)
            {
                byte[] name = Encoding.Unicode.GetBytes("SQL Server stand-in");
                writer.Write((byte)0xAD);
                writer.Write((short)(1 + 4 + 1 + name.Length + 4));
                writer.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
                writer.Write(name);
                writer.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            }
            else
            {
                byte[] message = Encoding.Unicode.GetBytes("Login failed for user '" + user + "'.");
                writer.Write((byte)0xAA);
                writer.Write((short)(4 + 1 + 1 + 2 + message.Length + 1 + 1 + 4));
                writer.Write(18456);
                writer.Write(new byte[] { 1, 14 });
                writer.Write((short)(message.Length / 2));
                writer.Write(message);
                writer.Write(new byte[] { 0, 0 });    // no server name, no procedure name
                writer.Write(1);                      // line number
            }
            // DONE: status (0x0002 = error), current command, row count.
            writer.Write((byte)0xFD);
            writer.Write((short)(accepted ? 0 : 2));
            writer.Write((short)0);
            writer.Write(0L);
            return reply.ToArray();
        }

        // A LOGIN7 string: offset and character count at 'at'; the password's bytes come
        // scrambled (XOR 0xA5, then the two halves of each byte swapped).
        static string ReadLoginString(byte[] login7, int at, bool scrambled)
        {
            int offset = BitConverter.ToUInt16(login7, at);
            byte[] bytes = new byte[BitConverter.ToUInt16(login7, at + 2) * 2];
            for (int i = 0; i < bytes.Length; ++i)
            {
                int b = login7[offset + i];
                if (scrambled)
                    b ^= 0xA5;
                bytes[i] = (byte)(scrambled ? (b << 4 | b >> 4) : b);
            }
            return Encoding.Unicode.GetString(bytes);
        }
    }
}
