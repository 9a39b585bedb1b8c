// Stand-in for Modbus TCP field devices: a server on 127.0.0.1 that reads each request (MBAP
// header + PDU), lets the ModbusSlave of its unit id compute the answer and sends it back.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ModbusDevice
{
    /// <summary>
    /// Simulated Modbus TCP server on the loopback address (port 0 picks a free port). Requests
    /// for a unit id without a slave, or for a silent slave, get no answer.
    /// </summary>
    public sealed class TcpDevice : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly Thread _acceptThread;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private volatile bool _running = true;

        public TcpDevice(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _acceptThread = new Thread(Accept) { IsBackground = true, Name = "TcpDevice " + Port };
            _acceptThread.Start();
        }

        public int Port { get; }

        /// <summary>Slaves by unit id.</summary>
        public ConcurrentDictionary<byte, ModbusSlave> Units { get; } = new ConcurrentDictionary<byte, ModbusSlave>();

        public ModbusSlave Add(byte unit, ModbusSlave slave = null)
        {
            slave = slave ?? new ModbusSlave();
            Units[unit] = slave;
            return slave;
        }

        private void Accept()
        {
            while (_running)
            {
                try
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    lock (_clients)
                    {
                        _clients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
                catch (Exception) when (!_running)
                {
                    break;
                }
                catch (SocketException)
                {
                }
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte[] header = new byte[7];
                    while (_running && ReadExactly(stream, header, 7))
                    {
                        int length = (header[4] << 8) | header[5];
                        // Lengths up to 260 are accepted, more than the 254 that a Modbus TCP
                        // length field can carry (unit id plus a 253-byte PDU). A length outside
                        // the range closes the connection without an answer.
                        if (length < 2 || length > 260)
                        {
                            return;
                        }
                        byte[] pdu = new byte[length - 1];
                        if (!ReadExactly(stream, pdu, pdu.Length))
                        {
                            return;
                        }
                        if (!Units.TryGetValue(header[6], out var slave))
                        {
                            continue;
                        }
                        byte[] answer = slave.Process(pdu);
                        if (answer == null)
                        {
                            continue;
                        }
                        byte[] response = new byte[7 + answer.Length];
                        response[0] = header[0];
                        response[1] = header[1];
                        // Bytes 2 and 3, the protocol identifier, are left 0 here rather than
                        // copied from the request as a Modbus TCP server does. For a standard
                        // request, which carries 0 there, the result is the same.
                        response[4] = (byte)((answer.Length + 1) >> 8);
                        response[5] = (byte)(answer.Length + 1);
                        response[6] = header[6];
                        Array.Copy(answer, 0, response, 7, answer.Length);
                        stream.Write(response, 0, response.Length);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            _running = false;
            _listener.Stop();
            lock (_clients)
            {
                foreach (var client in _clients)
                {
                    client.Close();
                }
            }
            _acceptThread.Join(2000);
        }
    }
}
