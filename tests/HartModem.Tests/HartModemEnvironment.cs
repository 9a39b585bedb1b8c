using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace HartModem.Tests
{
    /// <summary>
    /// What the modem drivers need around them here: Mono's registry with the serial device map
    /// Windows keeps (the simulated modem's serial device on COM3, a plain serial port on COM1), in a
    /// store of its own, and an X display for their Windows Forms windows (a private Xvfb when no
    /// DISPLAY is set, ending with this process).
    /// </summary>
    public sealed class HartModemEnvironment : IDisposable
    {
        public const string ModemPort = "COM3";
        public const string PlainSerialPort = "COM1";

        private static Process _xvfb;

        private readonly string _registryStore = Path.Combine(Path.GetTempPath(), "hartmodem-registry-" + Guid.NewGuid().ToString("N"));

        public HartModemEnvironment()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _registryStore);
            using (RegistryKey map = Registry.LocalMachine.CreateSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
            {
                map.SetValue(@"\Device\HartModem0", ModemPort);
                map.SetValue(@"\Device\Serial0", PlainSerialPort);
                map.Flush();
            }

            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                // Xvfb behind a shell that stops it once this process has ended.
                string watch = "Xvfb -displayfd 1 -nolisten tcp 2>/dev/null & while kill -0 " + Process.GetCurrentProcess().Id + " 2>/dev/null; do sleep 1; done; kill $!";
                _xvfb = Process.Start(new ProcessStartInfo("sh", "-c \"" + watch + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                });
                // Xvfb writes its display number once it takes clients.
                string display = _xvfb.StandardOutput.ReadLine();
                Assert.False(string.IsNullOrEmpty(display), "Xvfb did not start");
                Environment.SetEnvironmentVariable("DISPLAY", ":" + display.Trim());
            }
        }

        public void Dispose()
        {
            // Ends the message loops of the modem windows still running, as a Windows Forms host does
            // when it exits.
            Application.Exit();
            Directory.Delete(_registryStore, true);
        }
    }

    [CollectionDefinition("HartModem")]
    public class HartModemCollection : ICollectionFixture<HartModemEnvironment>
    {
    }
}
