/*
 * Starts DeviceHost's full stack once from its shipped settings file and shares it across a test
 * class. Logs go to a per-instance temp folder, which Dispose removes after shutting the stack
 * down. After Start, it takes the HART HSI's configuration from the bootstrapper and builds a
 * polling service on the same communication manager. Send turns the manager's begin/end request
 * pair into one blocking call. Poll subscribes to the polling events for a single job and gathers
 * its results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Velledex.Communication.HartImplementation.AvengerXP;
using Velledex.Communication.HartInterfaces.AvengerXP;
using Xunit;

namespace HartAvenger.Tests
{
    /// <summary>
    /// DeviceHost's stack as it ships (DeviceHost.settings.xml), whose HART HSI (060's channel) serves the simulated HART
    /// field device PT-301 (polling address 0) behind the libHartCommStk stand-in; plus the HART polling service on that
    /// channel's configuration, as the host creates it.
    /// </summary>
    public sealed class HartStackFixture : IDisposable
    {
        public const string HsiSid = "HART";
        public const string Device = "PT-301";
        /// <summary>
        /// Upper bound for every wait in the fixture and the tests, kept long so a slow machine
        /// does not fail a test that would pass.
        /// </summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// A new folder name per fixture instance keeps its logs apart from other runs.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "HartAvenger.Tests-" + Guid.NewGuid().ToString("N"));

        public HartStackFixture()
        {
            Directory.CreateDirectory(_dir);
            var settings = DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.settings.xml"));
            settings.LogFolder = _dir;
            // Single throws unless the settings hold exactly one HSI with sid HART. The cast
            // throws unless that value is boxed as an int.
            ResponseTimeoutMs = (int)settings.Hsis.Single(h => h.Sid == HsiSid).Values["HartCommResponseTimeoutMs"];
            Stack = new DeviceStack(settings);
            // The stack must be started before the bootstrapper's configuration is read and the
            // polling service is built on its manager.
            Stack.Start();
            var config = Stack.CommunicationBootstrapper.HsiConfigurations.GetConfig(new HsiInstanceSpecifier(typeof(AvengerHartHsiProvider), new HsiSid(HsiSid)));
            Polling = new AvengerHartPollingService(Manager, config, Stack.Logger, Context);
        }

        /// <summary>The HART channel's response timeout as DeviceHost's settings give it.</summary>
        public int ResponseTimeoutMs { get; }

        public DeviceStack Stack { get; }

        public ICommunicationManager Manager => Stack.CommunicationBootstrapper.CommunicationManager;

        public AvengerHartPollingService Polling { get; }

        /// <summary>
        /// One call context shared by the fixture, its requests and HartFrameRuleTests' message
        /// builder.
        /// </summary>
        public static CallContext Context { get; } = new CallContext(new UserContext("operator"), "en", 0, "operator");

        public SendRequestResult Send(byte command, byte[] data)
        {
            // The callback does nothing. Completion is awaited through the wait handle instead.
            var pending = Manager.BeginSendRequest(new SendRequestSpecifier(new Velledex.CCS.Common.Data.SystemId(Device), new HartRequestData(command, data, 4), Context), _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the request did not complete");
            // EndSendRequest is called only after the wait succeeded, so it returns the finished
            // result.
            return Manager.EndSendRequest(pending);
        }

        /// <summary>Runs one polling job; gives its completion, the devices NewDeviceFound reported and the time it took.</summary>
        public (HartPollingResult Completed, List<HartDeviceInformation> Found, TimeSpan Elapsed) Poll(HartPollingType type, string value)
        {
            var completed = new ManualResetEventSlim();
            var found = new List<HartDeviceInformation>();
            HartPollingResult result = null;
            // result is set before completed, so after the wait returns, result is not null.
            EventHandler<HartPollingResult> onCompleted = (s, e) => { result = e; completed.Set(); };
            // Each NewDeviceFound event adds the last entry of its device list. The lock is needed
            // because events arrive on pool threads.
            EventHandler<HartPollingResult> onFound = (s, e) => { lock (found) found.Add(e.Devices[e.Devices.Count - 1]); };
            Polling.PollingCompleted += onCompleted;
            Polling.NewDeviceFound += onFound;
            try
            {
                var watch = Stopwatch.StartNew();
                Assert.True(Polling.InitiatePolling(new HartPollingSpecifier(type, value)));
                Assert.True(completed.Wait(Timeout), "polling did not complete");
                var elapsed = watch.Elapsed;
                // NewDeviceFound is queued before PollingCompleted, but both run on pool threads
                SpinWait.SpinUntil(() => { lock (found) return found.Count >= result.Devices.Count; }, 5000);
                lock (found)
                {
                    // Returns a copy taken under the lock, so a late handler cannot change the
                    // list the test reads.
                    return (result, new List<HartDeviceInformation>(found), elapsed);
                }
            }
            finally
            {
                // Unsubscribing in finally, even after a failed assert, stops handlers from piling
                // up on the shared polling service.
                Polling.PollingCompleted -= onCompleted;
                Polling.NewDeviceFound -= onFound;
            }
        }

        public void Dispose()
        {
            Stack.Shutdown();
            try
            {
                // Deleting the log folder is best effort. An IOException, such as from a file
                // still open, is ignored.
                Directory.Delete(_dir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
