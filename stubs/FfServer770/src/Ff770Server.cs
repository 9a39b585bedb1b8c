// Stand-in for the local FF server ("770FieldbusService"): one H1 segment behind a USB FF interface, served to the
// managed FF library on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FfServer770
{
    /// <summary>
    /// The server and its segment "USB-H1". Each connection sends text lines and gets one answer line each:
    /// PING; SEGMENTS; DEVICES segment (live list, "address:deviceId" entries); BLOCKS id; READ id index sub;
    /// WRITE id index sub hex; GETOD id start all long. Answers are "OK [data]", "FMS class code additional" for a
    /// device's error confirmation, or "ERR text". WATCH turns the connection into a live list feed: "ADD", "CHANGE"
    /// or "REMOVE address:deviceId" for each device attached, attached again or detached.
    /// </summary>
    public sealed class Ff770Server : IDisposable
    {
        /// <summary>The port the managed library uses when FF770_PORT is not set.</summary>
        public const int DefaultPort = 37770;

        public const string SegmentName = "USB-H1";

        private readonly object _lock = new object();
        private readonly List<SimulatedDevice> _devices = new List<SimulatedDevice>();
        private readonly List<StreamWriter> _watchers = new List<StreamWriter>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private TcpListener _listener;

        /// <param name="port">0: a free port (see Port once started).</param>
        public Ff770Server(int port = 0)
        {
            Port = port;
        }

        public int Port { get; private set; }

        /// <summary>The segment with its two devices, LT-301 at address 0x14 and FT-302 at 0x15.</summary>
        public static Ff770Server WithSampleSegment(int port = 0)
        {
            var server = new Ff770Server(port);
            server.Attach(new SimulatedDevice(0x14, "LT-301", 0x001151, 0x0A01, 2, 3001));
            server.Attach(new SimulatedDevice(0x15, "FT-302", 0x000302, 0x0C02, 4, 3002));
            return server;
        }

        public IList<SimulatedDevice> Devices
        {
            get
            {
                lock (_lock)
                {
                    return _devices.ToList();
                }
            }
        }

        public void Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _listener = listener;
            new Thread(() => Accept(listener)) { IsBackground = true, Name = "Ff770Server" }.Start();
        }

        /// <summary>Stops listening and closes every connection.</summary>
        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            listener?.Stop();
            lock (_lock)
            {
                _clients.ForEach(c => c.Close());
                _clients.Clear();
                _watchers.Clear();
            }
        }

        public void Dispose() => Stop();

        /// <summary>A device joins the live list (ADD), or one with the same device id is replaced by it (CHANGE).</summary>
        public void Attach(SimulatedDevice device)
        {
            lock (_lock)
            {
                var known = _devices.FindIndex(d => d.DeviceId == device.DeviceId);
                if (known >= 0)
                {
                    _devices[known] = device;
                }
                else
                {
                    _devices.Add(device);
                }
                Notify(known >= 0 ? "CHANGE" : "ADD", device);
            }
        }

        /// <summary>The device leaves the live list (REMOVE); false when it is not on it.</summary>
        public bool Detach(string deviceId)
        {
            lock (_lock)
            {
                var device = _devices.FirstOrDefault(d => d.DeviceId == deviceId);
                if (device == null)
                {
                    return false;
                }
                _devices.Remove(device);
                Notify("REMOVE", device);
                return true;
            }
        }

        private void Notify(string change, SimulatedDevice device)
        {
            var line = change + " " + Entry(device);
            foreach (var watcher in _watchers.ToList())
            {
                try
                {
                    watcher.WriteLine(line);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    _watchers.Remove(watcher);
                }
            }
        }

        private static string Entry(SimulatedDevice device) => device.Address.ToString(CultureInfo.InvariantCulture) + ":" + device.DeviceId;

        private void Accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                lock (_lock)
                {
                    _clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "Ff770Server client" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\n" };
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line == "WATCH")
                    {
                        lock (_lock)
                        {
                            writer.WriteLine("OK");
                            _watchers.Add(writer);
                        }
                        continue;
                    }
                    writer.WriteLine(Answer(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
            }
            finally
            {
                lock (_lock)
                {
                    _clients.Remove(client);
                }
                client.Close();
            }
        }

        private string Answer(string[] request)
        {
            try
            {
                switch (request.Length > 0 ? request[0] : string.Empty)
                {
                    case "PING":
                        return "PONG";
                    case "SEGMENTS":
                        return "OK " + SegmentName;
                    case "DEVICES":
                        return request.Length > 1 && request[1] == SegmentName
                            ? "OK " + string.Join(" ", Devices.Select(Entry))
                            : "ERR Unknown segment";
                }
                var device = request.Length > 1 ? Devices.FirstOrDefault(d => d.DeviceId == request[1]) : null;
                if (device == null)
                {
                    return "ERR Device " + (request.Length > 1 ? request[1] : string.Empty) + " is not on the live list";
                }
                byte[] data, fmsError = null;
                switch (request[0])
                {
                    case "BLOCKS":
                        return "OK " + device.BlockList();
                    case "READ":
                        data = device.Read(Number(request[2]), Number(request[3]), out fmsError);
                        break;
                    case "WRITE":
                        fmsError = device.Write(Number(request[2]), Number(request[3]), Bytes(request.Length > 4 ? request[4] : string.Empty));
                        data = new byte[0];
                        break;
                    case "GETOD":
                        data = device.GetOd(Number(request[2]), request[3] == "1", request[4] == "1", out fmsError);
                        break;
                    default:
                        return "ERR Unknown request " + request[0];
                }
                return fmsError != null
                    ? string.Format(CultureInfo.InvariantCulture, "FMS {0} {1} {2}", fmsError[0], fmsError[1], fmsError[2])
                    : "OK " + string.Concat(data.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                return "ERR Malformed request";
            }
        }

        private static int Number(string text) => int.Parse(text, CultureInfo.InvariantCulture);

        private static byte[] Bytes(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return bytes;
        }
    }
}
