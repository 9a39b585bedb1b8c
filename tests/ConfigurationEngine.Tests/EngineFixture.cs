using System;
using System.Linq;
using System.Threading;
using DeviceHost;
using HostRigs;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Xunit;

namespace ConfigurationEngine.Tests
{
    /// <summary>
    /// DeviceHost's stack as it ships (DeviceHost.settings.xml): communication with the handheld's HART master (060) on
    /// the simulated HART device PT-301, then the configuration engine (114's ConfigurationBootStrapper) with DeviceHost's
    /// host services; and PT-301's online configuration, made as a host makes it (ConfigurationFactory.CreateConfiguration),
    /// with DeviceHost's ActionConfigureCallback for the prompts of its methods.
    /// </summary>
    public sealed class EngineFixture : StartedDeviceStack
    {
        public const string Device = "PT-301";
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(90);

        public EngineFixture()
            : base("ConfigurationEngine.Tests")
        {
            Created = Stack.ConfigurationFactory.CreateConfiguration(new CreateConfigurationSpecifier(new DeviceOnlineView(new SystemId(Device)), NewContext(), Prompts, null));
        }

        public ActionConfigureCallback Prompts { get; } = new ActionConfigureCallback();

        public CreateConfigurationResult Created { get; }

        public IConfigurationManager Manager => Created.ConfigurationManager;

        public static CallContext NewContext() => new CallContext(new UserContext("operator"), "en", 0, "operator");

        /// <summary>Runs one Begin/End pair of the configuration manager and waits for its end.</summary>
        public static T Call<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            var done = new ManualResetEventSlim();
            var pending = begin(_ => done.Set(), null);
            Assert.True(done.Wait(Timeout) || pending.IsCompleted, "the call did not complete");
            return end(pending);
        }

        protected override void BeforeShutdown() => (Manager as IDisposable)?.Dispose();
    }
}
