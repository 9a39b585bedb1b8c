using System;
using System.Collections.Generic;
using System.IO;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

namespace Communication.Tests
{
    /// <summary>
    /// DeviceHost's stack started on settings of a test's own (log folder in a temp folder); Dispose shuts it down.
    /// </summary>
    internal sealed class TestStack : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "Communication.Tests-" + Guid.NewGuid().ToString("N"));

        /// <param name="settings">Null: DeviceHost.settings.xml as the host ships it.</param>
        /// <param name="providers">HSI providers besides the host's own.</param>
        public TestStack(DeviceHostSettings settings = null, Func<DeviceStack, IHsiProvider[]> providers = null)
        {
            Directory.CreateDirectory(_dir);
            Settings = settings ?? DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.settings.xml"));
            Settings.LogFolder = _dir;
            Stack = new DeviceStack(Settings);
            Stack.Start(providers?.Invoke(Stack) ?? new IHsiProvider[0]);
        }

        public DeviceHostSettings Settings { get; }

        public DeviceStack Stack { get; }

        public ICommunicationManager Manager => Stack.CommunicationBootstrapper.CommunicationManager;

        /// <summary>Settings with no HSI; tests add theirs.</summary>
        public static DeviceHostSettings EmptySettings() =>
            new DeviceHostSettings { ConfigurationValues = new Dictionary<string, string>(), Hsis = new List<HsiSettings>() };

        /// <summary>An HSI of the given provider type serving the devices, each with its id as host path.</summary>
        public static HsiSettings Hsi(string sid, Type providerType, params string[] devices)
        {
            var hsi = new HsiSettings { Sid = sid, ProviderType = providerType, Values = new HsiConfigurationData { { "Name", sid } }, Devices = new List<DeviceSettings>() };
            foreach (var device in devices)
            {
                hsi.Devices.Add(new DeviceSettings { Id = device, HsiSid = sid, Settings = new CommSettingsResult { { "HostPath", device } } });
            }
            return hsi;
        }

        public static CallContext Context(string user) => new CallContext(new UserContext(user), "en", 0, user);

        public SendRequestResult Send(SpecifierBase spec) => EndSend(BeginSend(spec));

        public IAsyncResult BeginSend(SpecifierBase spec) => Manager.BeginSendRequest(spec, _ => { }, null);

        public SendRequestResult EndSend(IAsyncResult pending)
        {
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the send did not complete");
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
