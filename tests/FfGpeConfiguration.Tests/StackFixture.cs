using System;
using System.Threading;
using DeviceHost;
using HostRigs;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Xunit;

namespace FfGpeConfiguration.Tests
{
    /// <summary>
    /// The tests that start DeviceHost's stack: one at a time, since the simulated FF segment and HART device are one per
    /// process (a second stack's shutdown closes the segment under the first).
    /// </summary>
    [CollectionDefinition("Device stack", DisableParallelization = true)]
    public class DeviceStackCollection
    {
    }

    /// <summary>
    /// DeviceHost's stack as it ships (DeviceHost.settings.xml): the handheld's FF channel (101) on the simulated segment
    /// of stubs/native/FfLib and its HART master (060) on the simulated HART device, then the configuration engine (114's
    /// ConfigurationBootStrapper) with DeviceHost's host services.
    /// </summary>
    public sealed class StackFixture : StartedDeviceStack
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(90);

        public StackFixture()
            : base("FfGpeConfiguration.Tests")
        {
        }

        public ActionConfigureCallback Prompts { get; } = new ActionConfigureCallback();

        public static CallContext NewContext() => new CallContext(new UserContext("operator"), "en", 0, "operator");

        /// <summary>Creates the online configuration of a device of the settings, as a host does.</summary>
        public CreateConfigurationResult CreateOnline(string device) =>
            Stack.ConfigurationFactory.CreateConfiguration(new CreateConfigurationSpecifier(new DeviceOnlineView(new SystemId(device)), NewContext(), Prompts, null));

        /// <summary>Runs one Begin/End pair and waits for its end.</summary>
        public static T Call<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            var done = new ManualResetEventSlim();
            var pending = begin(_ => done.Set(), null);
            Assert.True(done.Wait(Timeout) || pending.IsCompleted, "the call did not complete");
            return end(pending);
        }
    }
}
