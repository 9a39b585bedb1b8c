using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using ModbusDevice;
using Opc.Ua;
using Opc.Ua.Client;
using Velledex.Modbus.Configuration;

namespace MideTix.Tests
{
    /// <summary>
    /// Runs the service as users start it (`mono MideTix.exe`, MONO_IOMAP=all) from a copy of its files in a temp
    /// folder, its endpoint moved to a free loopback port (or on request kept where its configuration puts it, where
    /// the GPE channel looks for it), behind a pseudo terminal (socat) so that Ctrl+C stops it.
    /// The service keeps its channel configuration and certificate stores under CommonApplicationData, as the code
    /// builds those paths; the configuration file there is replaced for the run (one active TCP channel "sim" to a
    /// simulated Modbus TCP device with unit 2, and on request one active RTU channel "line" to a simulated RTU slave
    /// with address 2) and put back afterwards. Only one service runs at a time on the machine (test projects run side
    /// by side): a lock file held from start to Dispose makes the next one wait.
    /// </summary>
    public sealed class ServiceProcess : IDisposable
    {
        public static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Velledex");
        public static readonly string ServerFolder = Path.Combine(DataFolder, "Modbus FDI Comm Server");
        public static readonly string ConfigurationFile = Path.Combine(ServerFolder, "Configuration", "Configuration.xml");
        public static readonly string TrustedCertificates = Path.Combine(ServerFolder, "CertificateStores", "TrustedCertificates", "certs");

        /// <summary>The endpoint the service's configuration names.</summary>
        public const string ConfiguredEndpointUrl = "opc.tcp://localhost:7001/MideTix";

        private static readonly string LockFile = Path.Combine(Path.GetTempPath(), "velledex-midetix-service.lock");

        private readonly int _lock;

        private readonly bool _dataFolderExisted;
        private readonly byte[] _savedConfiguration;
        private readonly Process _process;
        private readonly StringBuilder _output = new StringBuilder();

        /// <param name="rtuChannel">also an RTU channel on a serial line to a simulated RTU slave</param>
        /// <param name="configuredEndpoint">serve on the configured endpoint instead of a free port</param>
        public ServiceProcess(bool rtuChannel = false, bool configuredEndpoint = false)
        {
            _lock = open(LockFile, 0x42, Convert.ToInt32("666", 8));
            if (_lock < 0 || flock(_lock, 2) != 0) throw new IOException("lock " + LockFile + " not taken: " + Marshal.GetLastWin32Error());
            _dataFolderExisted = Directory.Exists(DataFolder);
            _savedConfiguration = File.Exists(ConfigurationFile) ? File.ReadAllBytes(ConfigurationFile) : null;
            Folder = Path.Combine(Path.GetTempPath(), "midetix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Device = new TcpDevice();
            Slave = Device.Add(2);
            ChannelId = Guid.NewGuid();
            var configuration = new ModbusConfiguration();
            configuration.ModbusTCPChannel.Add(new ModbusTCPChannel
            {
                TcpChannelId = ChannelId, TcpChannelName = "sim", TcpIPAddress = IPAddress.Loopback.ToString(), TcpServerPort = Device.Port,
                TcpConnectTimeout = 2000, TcpRequestTimeout = 2000, TcpRetry = 0, TcpInterRequestDelay = 0,
                TcpScanRangeStart = 1, TcpScanRangeEnd = 3, TcpActivateChannel = true
            });
            if (rtuChannel)
            {
                // The device links "Com<n>" in the working folder: started, as a user does, in the service's folder.
                string workingFolder = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(Folder);
                try
                {
                    Line = new RtuDevice();
                }
                finally
                {
                    Directory.SetCurrentDirectory(workingFolder);
                }
                RtuSlave = Line.Add(2);
                configuration.ModbusRTUChannel.Add(new ModbusRTUChannel
                {
                    RtuChannelId = Guid.NewGuid(), RtuChannelName = "line", RtuComPort = Line.ComPort, RtuConnectTimeout = 3000, RtuRetry = 1,
                    RtuScanRangeStart = 1, RtuScanRangeEnd = 2, RtuActivateChannel = true
                });
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigurationFile));
            if (!EncryptDecryptXML.EncryptData(ConfigurationFile, configuration)) throw new InvalidOperationException("configuration not written");

            string source = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in Directory.GetFiles(source).Where(f => !Path.GetFileName(f).StartsWith("MideTix.Tests", StringComparison.Ordinal)))
            {
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            }
            // Mono opens a pty as a serial port only with the stand-in set_signal (see ModbusDevice.PtyPair): the service
            // gets it as a user does, a dllmap in the Mono configuration of its user (~/.mono/config), here in a home of its own.
            Directory.CreateDirectory(Path.Combine(Folder, ".mono"));
            File.WriteAllText(Path.Combine(Folder, ".mono", "config"),
                $"<configuration><dllmap dll=\"MonoPosixHelper\" target=\"{Path.Combine(Folder, "libptyserial.so")}\" /></configuration>");
            Port = configuredEndpoint ? new Uri(ConfiguredEndpointUrl).Port : FreePort();
            EndpointUrl = configuredEndpoint ? ConfiguredEndpointUrl : "opc.tcp://127.0.0.1:" + Port + "/MideTix";
            string configPath = Path.Combine(Folder, "OPC.UA.UServer.Config.xml");
            File.WriteAllText(configPath, File.ReadAllText(configPath).Replace(ConfiguredEndpointUrl, EndpointUrl));

            var start = new ProcessStartInfo("socat", "- EXEC:\"mono MideTix.exe\",pty,setsid,ctty,stderr")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["HOME"] = Folder;
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.ErrorDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            try
            {
                WaitForEndpoint();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public TcpDevice Device { get; }
        public ModbusSlave Slave { get; }
        public RtuDevice Line { get; }
        public ModbusSlave RtuSlave { get; }
        public Guid ChannelId { get; }
        public string Folder { get; }
        public int Port { get; }
        public string EndpointUrl { get; }
        public string Output { get { lock (_output) return _output.ToString(); } }

        /// <summary>The service's log (Logs/ beside the program, as Log.Config names it).</summary>
        public string Log
        {
            get
            {
                string logs = Path.Combine(Folder, "Logs");
                if (!Directory.Exists(logs)) return string.Empty;
                return string.Join(Environment.NewLine, Directory.GetFiles(logs).Select(f =>
                {
                    using (var stream = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var reader = new StreamReader(stream)) return reader.ReadToEnd();
                }));
            }
        }

        /// <summary>A client certificate made for the test client.</summary>
        public static X509Certificate2 ClientCertificate { get; } = CertificateFactory.CreateCertificate("urn:localhost:MideTixTests", "MideTix Tests", "CN=MideTixTests, O=Tests", 2048, 12);

        public Session Connect(X509Certificate2 certificate, IUserIdentity identity = null)
        {
            return Session.Create(EndpointUrl, certificate, "urn:localhost:MideTixTests", "tests", identity).GetAwaiter().GetResult();
        }

        /// <summary>Sends Ctrl+C through the terminal and waits for the process to end; returns its exit code.</summary>
        public int Stop()
        {
            if (!_process.HasExited)
            {
                _process.StandardInput.Write("\u0003");
                _process.StandardInput.Flush();
                if (!_process.WaitForExit(60000)) _process.Kill();
            }
            _process.WaitForExit();
            return _process.ExitCode;
        }

        public void Dispose()
        {
            try
            {
                Stop();
            }
            finally
            {
                _process.Dispose();
                Device.Dispose();
                Line?.Dispose();
                if (_savedConfiguration != null) File.WriteAllBytes(ConfigurationFile, _savedConfiguration);
                else if (File.Exists(ConfigurationFile)) File.Delete(ConfigurationFile);
                if (!_dataFolderExisted && Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
                try
                {
                    Directory.Delete(Folder, true);
                }
                catch (IOException)
                {
                }
                close(_lock);
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags, int mode);

        [DllImport("libc", SetLastError = true)]
        private static extern int flock(int fd, int operation);

        [DllImport("libc")]
        private static extern int close(int fd);

        private void WaitForEndpoint()
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 120000)
            {
                if (_process.HasExited) throw new InvalidOperationException("MideTix ended: " + Output);
                if (Output.Contains("Server started..."))
                {
                    try
                    {
                        using (var client = new TcpClient())
                        {
                            client.Connect(IPAddress.Loopback, Port);
                            return;
                        }
                    }
                    catch (SocketException)
                    {
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("MideTix did not start: " + Output);
        }

        /// <summary>
        /// A free loopback port below the system's ephemeral range, so that ports handed out to other tests running at
        /// the same time (port 0, outgoing connections) can't take it between this check and the service's start.
        /// </summary>
        private static int FreePort()
        {
            var random = new Random();
            while (true)
            {
                int port = random.Next(20000, 32000);
                var listener = new TcpListener(IPAddress.Loopback, port);
                try
                {
                    listener.Start();
                    return port;
                }
                catch (SocketException)
                {
                }
                finally
                {
                    listener.Stop();
                }
            }
        }
    }
}
