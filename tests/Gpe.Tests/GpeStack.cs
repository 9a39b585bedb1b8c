using System;
using System.Diagnostics;
using System.IO;
using DeviceHost;
using MideTix.Tests;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.GenericHsiCOMM;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

namespace Gpe.Tests
{
    [CollectionDefinition("GPE service", DisableParallelization = true)]
    public class GpeCollection
    {
    }

    /// <summary>
    /// The Modbus OPC UA service (082) on the endpoint the GPE channel names, with a TCP channel "sim" to a simulated
    /// Modbus TCP device (unit 2) and an RTU channel "line" to a simulated RTU slave (address 2), and DeviceHost's
    /// stack started on Gpe.settings.xml (log and client certificate folder in a temp folder). Dispose stops both.
    /// </summary>
    public sealed class GpeStack : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);
        public static readonly HsiInstanceSpecifier Hsi = new HsiInstanceSpecifier(typeof(GpeHsiProvider), new HsiSid("GPE"));

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "Gpe.Tests-" + Guid.NewGuid().ToString("N"));

        public GpeStack()
        {
            Service = new ServiceProcess(rtuChannel: true, configuredEndpoint: true);
            try
            {
                Directory.CreateDirectory(_dir);
                var settings = DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Gpe.settings.xml"));
                settings.LogFolder = _dir;
                settings.Hsis[0].Values["CommServer.CertificateDir"] = CertificateDir;
                Stack = new DeviceStack(settings);
                Stack.Start();
            }
            catch
            {
                Service.Dispose();
                throw;
            }
        }

        public ServiceProcess Service { get; }

        public DeviceStack Stack { get; }

        public string CertificateDir => Path.Combine(_dir, "pki");

        public IHsiConfiguration Configuration => Stack.CommunicationBootstrapper.HsiConfigurations.GetConfig(Hsi);

        public static CallContext Context => new CallContext(new UserContext("operator"), "en", 0, "gpe");

        /// <summary>Sends through the communication manager and waits for the result.</summary>
        public SendRequestResult Send(SendRequestSpecifier spec)
        {
            var manager = Stack.CommunicationBootstrapper.CommunicationManager;
            var pending = manager.BeginSendRequest(spec, _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the send did not complete");
            return manager.EndSendRequest(pending);
        }

        public void Dispose()
        {
            try
            {
                Stack.Shutdown();
            }
            finally
            {
                Service.Dispose();
                try
                {
                    Directory.Delete(_dir, true);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>Calls the action until it gives a value the condition takes (a host re-browsing), at most Timeout.</summary>
        public static T Until<T>(Func<T> action, Func<T, bool> condition)
        {
            var watch = Stopwatch.StartNew();
            T value = action();
            while (!condition(value) && watch.Elapsed < Timeout)
            {
                System.Threading.Thread.Sleep(500);
                value = action();
            }
            return value;
        }
    }
}
