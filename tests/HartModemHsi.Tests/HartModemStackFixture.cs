using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

namespace HartModemHsi.Tests
{
    /// <summary>
    /// DeviceHost's stack on DeviceHost.HartModem.settings.xml: the HART modem channels of 029 on COM3, the modem stand-ins
    /// with the simulated HART field device PT-301 (polling address 0) behind them. Each channel of the file also gets a
    /// second instance (sid + "-SPARE", no devices) for the requests nothing answers: 124 and 031 keep waiting for an
    /// unanswered request's reply, so such a request holds its channel.
    /// </summary>
    public sealed class HartModemStackFixture : IDisposable
    {
        public const string Spare = "-SPARE";
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "HartModemHsi.Tests-" + Guid.NewGuid().ToString("N"));

        public HartModemStackFixture()
        {
            Directory.CreateDirectory(_dir);
            // Under Mono the first form of a process sets up fonts, and two threads doing that at once crash libgdiplus;
            // the modem drivers build their notification forms on threads of their own, so one form is built here first.
            using (var form = new Form())
            {
                GC.KeepAlive(form.Handle);
            }

            var settings = DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.HartModem.settings.xml"));
            settings.LogFolder = _dir;
            foreach (var hsi in settings.Hsis.ToList())
            {
                var values = new HsiConfigurationData();
                foreach (var value in hsi.Values)
                {
                    values[value.Key] = value.Value;
                }
                values["Name"] = hsi.Sid + Spare;
                settings.Hsis.Add(new HsiSettings { Sid = hsi.Sid + Spare, ProviderType = hsi.ProviderType, Values = values, Devices = new List<DeviceSettings>() });
            }

            Settings = settings;
            Stack = new DeviceStack(settings);
            Stack.Start();
        }

        public DeviceHostSettings Settings { get; }

        public DeviceStack Stack { get; }

        public ICommunicationManager Manager => Stack.CommunicationBootstrapper.CommunicationManager;

        public static CallContext Context { get; } = new CallContext(new UserContext("operator"), "en", 0, "operator");

        /// <summary>The device the settings file puts on the channel.</summary>
        public string DeviceOf(string hsiSid) => Settings.Hsis.Single(h => h.Sid == hsiSid).Devices.Single().Id;

        public SendRequestResult Send(string device, byte command, byte[] data)
        {
            var pending = Manager.BeginSendRequest(new SendRequestSpecifier(new SystemId(device), new HartRequestData(command, data, 4), Context), _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the request did not complete");
            return Manager.EndSendRequest(pending);
        }

        public IdentifyDeviceResult Identify(string hsiSid, string pollingAddress)
        {
            var pending = Manager.BeginIdentifyDevice(new IdentifyDeviceSpecifier(new HsiSid(hsiSid), pollingAddress, Context), _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the identification did not complete");
            return Manager.EndIdentifyDevice(pending);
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
