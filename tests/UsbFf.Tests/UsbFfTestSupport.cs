using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DeviceHost;
using FfServer770;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

// One local FF server a machine: the library finds it through the process-wide FF770_PORT, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UsbFf.Tests
{
    /// <summary>
    /// The local FF server stand-in with its sample segment (LT-301, FT-302) on a free loopback port, which FF770_PORT
    /// names for the managed library; started at once or later (Start). Dispose stops it.
    /// </summary>
    internal sealed class SimServer : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        public const string Lt301 = "0011510A01-SIM-00000000000003001";
        public const string Ft302 = "0003020C02-SIM-00000000000003002";

        public SimServer(bool start = true)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("FF770_PORT", port.ToString(CultureInfo.InvariantCulture));
            Server = Ff770Server.WithSampleSegment(port);
            if (start)
            {
                Server.Start();
            }
        }

        public Ff770Server Server { get; }

        public void Start() => Server.Start();

        public void Dispose() => Server.Stop();

        /// <summary>Waits (generously) until the condition holds.</summary>
        public static bool Eventually(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > Timeout)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }
    }

    /// <summary>
    /// DeviceHost's stack started on DeviceHost.UsbFf.settings.xml as shipped (the USB FF channel with LT-301 and
    /// FT-302), its log in a temp folder; Dispose shuts it down.
    /// </summary>
    internal sealed class UsbFfStack : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "UsbFf.Tests-" + Guid.NewGuid().ToString("N"));

        public UsbFfStack()
        {
            Directory.CreateDirectory(_dir);
            Settings = DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.UsbFf.settings.xml"));
            Settings.LogFolder = _dir;
            Stack = new DeviceStack(Settings);
            Stack.Start();
        }

        public DeviceHostSettings Settings { get; }

        public DeviceStack Stack { get; }

        public ICommunicationManager Manager => Stack.CommunicationBootstrapper.CommunicationManager;

        public static CallContext Context(string user) => new CallContext(new UserContext(user), "en", 0, user);

        public IdentifyDeviceResult Identify(string hostPath)
        {
            var spec = new IdentifyDeviceSpecifier(new HsiSid("USB-FF"), hostPath, Context("operator"));
            var pending = Manager.BeginIdentifyDevice(spec, _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(SimServer.Timeout), "the identify did not complete");
            return Manager.EndIdentifyDevice(pending);
        }

        public SendRequestResult Send(string device, RequestBase request)
        {
            var pending = Manager.BeginSendRequest(new SendRequestSpecifier(new Velledex.CCS.Common.Data.SystemId(device), request, Context("operator")), _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(SimServer.Timeout), "the send did not complete");
            return Manager.EndSendRequest(pending);
        }

        public void Dispose()
        {
            Stack.Shutdown();
            try
            {
                Directory.Delete(_dir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
