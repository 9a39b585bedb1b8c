// Stand-in for Velledex.FoundationFieldbus (the maker's managed FF library): its connection to the local FF server.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Velledex.FoundationFieldbus
{
    /// <summary>
    /// One TCP connection to the 770 server on 127.0.0.1: text lines, one answer line a request
    /// ("OK ...", "FMS class code additional" for an FMS error confirmation, "ERR text").
    /// </summary>
    internal sealed class ServerLink : IDisposable
    {
        private readonly TcpClient _client;
        private readonly StreamReader _reader;
        private readonly StreamWriter _writer;

        private ServerLink(TcpClient client)
        {
            _client = client;
            var stream = client.GetStream();
            _reader = new StreamReader(stream, Encoding.ASCII);
            _writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\n" };
        }

        public static ServerLink Connect(int port, int timeoutMs)
        {
            var client = new TcpClient(AddressFamily.InterNetwork);
            try
            {
                var pending = client.BeginConnect(IPAddress.Loopback, port, null, null);
                if (!pending.AsyncWaitHandle.WaitOne(timeoutMs))
                {
                    throw new TimeoutException("The 770 server did not accept the connection.");
                }
                client.EndConnect(pending);
                client.ReceiveTimeout = 0;
                return new ServerLink(client);
            }
            catch
            {
                client.Close();
                throw;
            }
        }

        /// <summary>Sends one line and returns the answer line; IOException when the server has gone.</summary>
        public string Request(string line)
        {
            _writer.WriteLine(line);
            return ReadLine();
        }

        public string ReadLine()
        {
            var answer = _reader.ReadLine();
            if (answer == null)
            {
                throw new IOException("The 770 server closed the connection.");
            }
            return answer;
        }

        public void Dispose()
        {
            _client.Close();
        }

        /// <summary>
        /// The data of an "OK" answer; an FMS error confirmation or a refusal throws FieldbusException.
        /// </summary>
        public static string Data(string answer)
        {
            var parts = answer.Split(new[] { ' ' }, 2);
            switch (parts[0])
            {
                case "OK":
                    return parts.Length > 1 ? parts[1] : string.Empty;
                case "FMS":
                    var codes = parts[1].Split(' ');
                    throw new FieldbusException(string.Format(CultureInfo.InvariantCulture, "FMS error confirmation: Class {0} SubClass {1} Code {2}", codes[0], codes[1], codes[2]));
                default:
                    throw new FieldbusException(parts.Length > 1 ? parts[1] : answer);
            }
        }

        public static byte[] Bytes(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return bytes;
        }

        public static string Hex(byte[] bytes)
        {
            var text = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                text.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return text.ToString();
        }
    }
}
