// Stand-in for a serial cable: a pseudo-terminal pair made by socat, one end linked as "Com<n>" in
// the working folder (where Mono's SerialPort looks for port name "Com<n>"), the other end for
// the simulated device.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace ModbusDevice
{
    /// <summary>
    /// A socat pty pair. PortName ("Com&lt;n&gt;") is what the code under test opens;
    /// DevicePath is the other end. Dispose stops socat and removes both links.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        private static readonly object _lock = new object();
        private static bool _mapped;
        private readonly Process _socat;
        private readonly string _folder;

        [DllImport("__Internal")]
        private static extern void mono_config_parse_memory(string buffer);

        /// <param name="comPort">n of "Com&lt;n&gt;"; 0 picks a free number from 100 up</param>
        public PtyPair(byte comPort = 0)
        {
            MapSetSignal();
            string cwd = Directory.GetCurrentDirectory();
            _folder = Path.Combine(Path.GetTempPath(), "modbusdevice-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            DevicePath = Path.Combine(_folder, "device");

            // One pair at a time, so two pairs never pick the same free number.
            lock (_lock)
            {
                if (comPort == 0)
                {
                    comPort = 100;
                    while (Taken(Path.Combine(cwd, "Com" + comPort)))
                    {
                        comPort++;
                    }
                }
                ComPort = comPort;
                PortName = "Com" + comPort;
                PortPath = Path.Combine(cwd, PortName);

                var start = new ProcessStartInfo("socat",
                    $"pty,raw,echo=0,link=\"{PortPath}\" pty,raw,echo=0,link=\"{DevicePath}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };
                _socat = Process.Start(start);
                _socat.ErrorDataReceived += (s, e) => { };
                _socat.BeginErrorReadLine();
                for (int i = 0; i < 150 && !(File.Exists(PortPath) && File.Exists(DevicePath)); i++)
                {
                    Thread.Sleep(20);
                }
            }
            if (!File.Exists(PortPath) || !File.Exists(DevicePath))
            {
                Dispose();
                throw new IOException("socat did not create the pty pair " + PortPath);
            }
        }

        public byte ComPort { get; }
        public string PortName { get; }
        public string PortPath { get; }
        public string DevicePath { get; }

        /// <summary>
        /// Mono 6.8 opens a serial port only if setting DTR/RTS succeeds, which a pty refuses
        /// (ENOTTY). Maps "MonoPosixHelper" to libptyserial.so, whose set_signal accepts lines
        /// without modem control and which resolves every other function from
        /// libMonoPosixHelper.so. Must run before the process first opens a SerialPort.
        /// </summary>
        public static void MapSetSignal()
        {
            lock (_lock)
            {
                if (_mapped || Type.GetType("Mono.Runtime") == null)
                {
                    return;
                }
                // CodeBase, not Location: test runners may run a shadow copy without the .so beside it.
                string assembly = new Uri(typeof(PtyPair).Assembly.CodeBase).LocalPath;
                string library = Path.Combine(Path.GetDirectoryName(assembly), "libptyserial.so");
                mono_config_parse_memory($"<configuration><dllmap dll=\"MonoPosixHelper\" target=\"{library}\" /></configuration>");
                _mapped = true;
            }
        }

        /// <summary>
        /// A file or a link (also a dangling one) of that name exists.
        /// </summary>
        private static bool Taken(string path)
        {
            if (File.Exists(path))
            {
                return true;
            }
            try
            {
                return (File.GetAttributes(path) & FileAttributes.ReparsePoint) != 0;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // Links first, while their ptys still exist: Mono's File.Delete skips a dangling link.
            foreach (string link in new[] { PortPath, DevicePath })
            {
                try { if (link != null) File.Delete(link); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
            try
            {
                if (_socat != null && !_socat.HasExited)
                {
                    _socat.Kill();
                    _socat.WaitForExit(2000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            _socat?.Dispose();
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }
    }
}
