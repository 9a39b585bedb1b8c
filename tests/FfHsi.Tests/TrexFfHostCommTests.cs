/*
 * Tests of the FF host operations seen through ITrexFfHostComm. The constructor starts DeviceStack
 * from DeviceHost.settings.xml and creates the HSI for TT-201 through FfHsiProvider. It waits for
 * HsiCreated before taking the provider's HostComm. Tests then read the live list, or move a
 * device and watch NewNode and NewLiveList. Dispose shuts down the HSI before the stack.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceHost;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CdbServices.FfLib.Interfaces;
using Velledex.Communication.Ff.Implementation;
using Velledex.Communication.Ff.Interfaces;
using Xunit;

namespace FfHsi.Tests
{
    // The segment of the libFfLib stand-in is one per process (101 keeps one static FF stack), so
    // these tests run one after another.
    [CollectionDefinition("FfSegment", DisableParallelization = true)]
    public class FfSegmentCollection { }

    // The handheld's FF host operations through TrexFfHostComm as 101's provider creates it for the
    // host (DeviceHost's settings and services), on the simulated segment: PT-101 at 0x20, TT-201 at 0x21.
    [Collection("FfSegment")]
    public class TrexFfHostCommTests : IDisposable
    {
        private const string Pt101 = "0011510007-SIM-00000000000001001";
        private const string Tt201 = "0003020C01-SIM-00000000000002002";
        private const int Timeout = 20000;

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "FfHsiTests-" + Guid.NewGuid().ToString("N"));
        private readonly DeviceStack _stack;
        private readonly IHsiComm _hsi;
        private readonly ITrexFfHostComm _host;

        public TrexFfHostCommTests()
        {
            var settings = DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.settings.xml"));
            settings.LogFolder = _folder;
            _stack = new DeviceStack(settings);
            _stack.Start();

            var provider = new FfHsiProvider(_stack.DevicesCommSettings, _stack.Logger, _stack.ConfigurationSettings);
            var created = new ManualResetEventSlim();
            // Subscribed before Create, so a raise during Create is not missed.
            provider.HsiCreated += created.Set;
            var config = _stack.CommunicationBootstrapper.HsiConfigurations.GetConfig(_stack.Resolver.FindDeviceHsi(new SystemId("TT-201")));
            _hsi = provider.Create(config);
            Assert.True(created.Wait(Timeout), "HsiCreated was not raised");
            // HostComm is taken only after HsiCreated has fired.
            _host = (ITrexFfHostComm)provider.HostComm;
        }

        public void Dispose()
        {
            _hsi.Shutdown();
            _stack.Shutdown();
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        [Fact]
        public void LiveList_HoldsTheSegmentsDevicesAndTheHandheldAsConfigured()
        {
            var liveList = _host.GetLiveList();

            Assert.Equal(FflibErrorCodes.Success, liveList.FfLibStatus);
            // The expected order is by node address: 0x20, 0x21, then the handheld at 248 (0xF8).
            // Each entry is compared as an (address, tag, id) tuple.
            Assert.Equal(new[] { ((byte)0x20, "PT-101", Pt101), ((byte)0x21, "TT-201", Tt201), ((byte)248, "HANDHELD", "HANDHELD-SIM-0000000000000000001") },
                liveList.LiveList.Select(e => (e.NodeAddress, e.Tag, e.DeviceId)));
        }

        [Fact]
        public void DeviceAddressSet_IsRepublishedAsNewNodeAndNewLiveList()
        {
            var nodes = new ConcurrentQueue<EventNewNodeSpecifier>();
            var liveLists = new ConcurrentQueue<LiveListResult>();
            _host.NewNode += nodes.Enqueue;
            _host.NewLiveList += liveLists.Enqueue;
            try
            {
                // Moves TT-201 from 0x21 to 0x23; the return code only reports the request, and
                // the events below are awaited separately.
                Assert.Equal(FflibErrorCodes.Success, _host.SetDeviceAddress(new SetDeviceAddressSpecifier(0x23, 0x21, "TT-201", Tt201, false)));

                // Each event reaches the subscribers on a pool thread of its own, so they may come in any order.
                Assert.True(Seen(nodes, n => n.NodeAddress == 0x21 && n.NodeEvent == FfNodeEvents.NodeEventDead), "no NewNode for the old address");
                Assert.True(Seen(nodes, n => n.NodeAddress == 0x23 && n.NodeEvent == FfNodeEvents.NodeEventLiveAndAwake), "no NewNode for the new address");
                Assert.True(Seen(liveLists, l => l.LiveList.Any(e => e.DeviceId == Tt201 && e.NodeAddress == 0x23)), "no NewLiveList with the device at its new address");
            }
            finally
            {
                // Moves the device back to 0x21 even when an assertion failed. The segment lives
                // for the whole process, so later tests would otherwise see it at the wrong
                // address.
                _host.SetDeviceAddress(new SetDeviceAddressSpecifier(0x21, 0x23, "TT-201", Tt201, true));
            }
        }

        /// <summary>
        /// Polls the queue until an event matches or Timeout passes; false means none matched in
        /// time. Events stay queued, so one event can satisfy several checks.
        /// </summary>
        private static bool Seen<T>(ConcurrentQueue<T> events, Func<T, bool> match)
        {
            return SpinWait.SpinUntil(() => events.Any(match), Timeout);
        }
    }
}
