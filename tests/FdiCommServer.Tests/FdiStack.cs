/*
 * Starts the FDI Communication Server host on a free local port and builds the device stack from
 * the settings file pointed at it, all in a fresh temp folder. Tests reach the stack only through
 * its communication manager, using FdiStack's begin/end helpers. These share one 90-second timeout
 * and fail an assertion when it passes. The assembly attribute turns off test parallelization, so
 * the stacks of different classes never run at once. Dispose shuts down the stack before stopping
 * the server and then removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DeviceHost;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FdiCommServer.Tests
{
    /// <summary>
    /// The FDI Communication Server stand-in on a free port (its certificates in a temp folder) and DeviceHost's stack
    /// started on DeviceHost.FdiCommServer.settings.xml pointed at it (client certificates and log in the temp folder).
    /// </summary>
    public sealed class FdiStack : IDisposable
    {
        /// <summary>
        /// The bound for every wait in these tests, from scans to single sends.
        /// </summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(90);
        public const string ProfibusDevice = "5, 26, ProfibusLine1, PROFIBUSDeviceType";
        public const string FfDevice = "20,False,0, FfH1Segment1, FFH1DeviceType";

        public FdiStack(bool autoAcceptUntrusted = true)
        {
            // A GUID in the folder name keeps the files of one stack apart from those of others.
            Folder = Path.Combine(Path.GetTempPath(), "FdiCommServer.Tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Server = new FdiCommServerHost(FreePort(), Path.Combine(Folder, "server"));
            Server.Start();
            Settings = DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.FdiCommServer.settings.xml"));
            Settings.LogFolder = Folder;
            // The HSI's values are set on the loaded settings before the stack is built from them,
            // so the stack connects to this server's port and certificate folder.
            Hsi.Values["PortNumber"] = (uint)Server.Port;
            Hsi.Values["CommServerCertificateDir"] = Path.Combine(Folder, "client");
            Hsi.Values["AutoAcceptUntrustedCertificates"] = autoAcceptUntrusted;
            Stack = new DeviceStack(Settings);
            Stack.Start();
        }

        public string Folder { get; }
        public FdiCommServerHost Server { get; }
        public DeviceHostSettings Settings { get; }
        public DeviceStack Stack { get; }
        /// <summary>
        /// Single throws unless the settings file defines exactly one HSI.
        /// </summary>
        public HsiSettings Hsi => Settings.Hsis.Single();
        public ICommunicationManager Manager => Stack.CommunicationBootstrapper.CommunicationManager;

        /// <summary>The FDI HSI's configuration as the stack holds it.</summary>
        public IHsiConfiguration Configuration =>
            Stack.CommunicationBootstrapper.HsiConfigurations.GetConfig(new HsiInstanceSpecifier(Hsi.ProviderType, new HsiSid(Hsi.Sid)));

        public static CallContext Context() => new CallContext(new UserContext("operator"), "en", 0, "FDI");

        /// <summary>
        /// Single throws when no device in the HSI's settings has this id.
        /// </summary>
        public string HostPath(string device) => Hsi.Devices.Single(d => d.Id == device).Settings.Get<string>("HostPath");

        public IAsyncResult BeginSend(string device, RequestBase request, out SendRequestSpecifier spec)
        {
            spec = new SendRequestSpecifier(new SystemId(device), request, Context());
            // The callback does nothing; completion is awaited through the wait handle in EndSend.
            // The spec is handed back so a caller can cancel by its RequestId.
            return Manager.BeginSendRequest(spec, _ => { }, null);
        }

        public SendRequestResult Send(string device, RequestBase request) => EndSend(BeginSend(device, request, out _));

        public SendRequestResult EndSend(IAsyncResult pending)
        {
            // A send that never completes fails here instead of blocking EndSendRequest.
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the send did not complete");
            return Manager.EndSendRequest(pending);
        }

        public IdentifyDeviceResult Identify(string hostPath)
        {
            var pending = Manager.BeginIdentifyDevice(new IdentifyDeviceSpecifier(new HsiSid(Hsi.Sid), hostPath, Context()), _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the identify did not complete");
            return Manager.EndIdentifyDevice(pending);
        }

        public void Dispose()
        {
            try
            {
                // The finally stops the server and deletes the folder even when the stack's
                // shutdown throws.
                Stack.Shutdown();
            }
            finally
            {
                Server.Stop();
                try
                {
                    // An IOException while deleting is ignored, so leftover files do not fail
                    // disposal.
                    Directory.Delete(Folder, true);
                }
                catch (IOException)
                {
                }
            }
        }

        private static int FreePort()
        {
            // Port 0 makes the system choose a free port, which is read back and freed for the
            // server to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
