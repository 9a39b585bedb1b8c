/*
 * Follows a configuration change from end to end on PT-101. A block parameter is read online, a
 * static parameter is then written and committed, and the test waits for the device's static
 * revision report to go up by one. Every test instance builds its own StackFixture, because a new
 * class instance is made for each test, and Dispose removes it. Reports are found by polling the
 * stack's notification service. An event is taken only when it is for PT-101 and its parameter's
 * last key element is StRev.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Xunit;

namespace FfGpeConfiguration.Tests
{
    /// <summary>
    /// 105's FfConfigChangeMonitor as DeviceHost's ConfigChangeMonitorFactory gives it to PT-101's configuration: a block
    /// parameter read on the device starts polling the block's static revision (ST_REV), and a static parameter written on
    /// the simulated device raises ST_REV there, which the monitor reports as the block's configuration change.
    /// </summary>
    [Collection("Device stack")]
    public sealed class FfConfigChangeMonitorTests : IDisposable
    {
        /// <summary>
        /// Item ids compared with the last element of a parameter's value access key.
        /// </summary>
        private const uint StRev = 0x80020001, Strategy = 0x80020003;

        private readonly StackFixture _stack = new StackFixture();

        [Fact]
        public void AStaticParameterChangedOnTheDevice_IsReportedAsTheBlocksStaticRevisionChange()
        {
            var created = _stack.CreateOnline("PT-101");
            Assert.True(created.Status.IsSuccessful, created.Status.ToString());
            var manager = created.ConfigurationManager;
            try
            {
                var blocks = StackFixture.Call((cb, s) => manager.BeginGetBlockSet(new GetBlockSetSpecifier(new ConfigurationReferenceIdentifier(), StackFixture.NewContext()), cb, s), manager.EndGetBlockSet);
                // The resource block is the one whose key has a Block element 1000.
                var resource = blocks.Blocks.Single(b => ((IdedNonValueItemReferenceIdentifier)b.Identifier).AttributeAccessKey.KeyElements.Any(e => e.ItemType == ItemTypeEnum.Block && e.ItemId == 1000));
                var strategy = StackFixture.Call((cb, s) => manager.BeginGetParameterSet(new GetParameterSetSpecifier(resource.Identifier, StackFixture.NewContext()), cb, s), manager.EndGetParameterSet)
                    .Parameters.Single(p => ((IdedValueItemReferenceIdentifier)p.Identifier).ValueAccessKey.KeyElements.Last().ItemId == Strategy).Identifier;

                var read = StackFixture.Call((cb, s) => manager.BeginGetValue(new GetValueSpecifier(strategy, manager.GetWorkspaceHandle(WorkspaceId.Device), StackFixture.NewContext()), cb, s), manager.EndGetValue);
                Assert.True(read.Status.IsSuccessful, read.Status.ToString());
                // A condition that takes anything returns the latest static revision reported
                // after the read.
                var first = WaitForRevision(r => true);
                // The reported parameter sits under block 1000 only, the block whose parameter was
                // read.
                Assert.Equal(new uint[] { 1000 }, first.ParameterValue.ParameterId.ValueAccessKey.KeyElements.Where(e => e.ItemType == ItemTypeEnum.Block).Select(e => e.ItemId));

                // STRATEGY is a static parameter: the device raises its block's ST_REV when it is written
                uint before = Convert.ToUInt32(first.ParameterValue.Value);
                // The value written does not matter to the check: any committed write of STRATEGY
                // should raise the revision.
                Assert.True(StackFixture.Call((cb, s) => manager.BeginSetValue(new SetValueSpecifier(strategy, before + 40u, manager.GetWorkspaceHandle(WorkspaceId.Edit), StackFixture.NewContext()), cb, s), manager.EndSetValue).Status.IsSuccessful);
                var commit = StackFixture.Call((cb, s) => manager.BeginCommitChanges(new CommitChangesSpecifier(StackFixture.NewContext()), cb, s), manager.EndCommitChanges);
                Assert.True(commit.Status.IsSuccessful, commit.Status.ToString());

                // Waits for exactly one step up: if the revision was 5 before the write, only a
                // report of 6 ends the wait.
                WaitForRevision(r => Convert.ToUInt32(r.ParameterValue.Value) == before + 1);
            }
            finally
            {
                (manager as IDisposable)?.Dispose();
            }
        }

        /// <summary>Waits for a reported change of PT-101's static revision that the condition takes.</summary>
        private ConfigChangeCounterChangedEvent WaitForRevision(Func<ConfigChangeCounterChangedEvent, bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // The whole list of reports is read again on every pass, and LastOrDefault takes
                // the newest matching event.
                var found = _stack.Stack.Notifications.GetReported().OfType<ConfigChangeCounterChangedEvent>()
                    .Where(e => e.View.SystemId.Equals(new Velledex.CCS.Common.Data.SystemId("PT-101")) && e.ParameterValue.ParameterId.ValueAccessKey.KeyElements.Last().ItemId == StRev)
                    .LastOrDefault(condition);
                if (found != null) return found;
                // On timeout, the message lists the type names of everything reported, to show
                // what arrived instead.
                Assert.True(watch.Elapsed < StackFixture.Timeout, "no static revision change reported: " + string.Join(", ", _stack.Stack.Notifications.GetReported().Select(e => e.GetType().Name)));
                // Polls every 200 ms until a report matches or StackFixture.Timeout has passed.
                Thread.Sleep(200);
            }
        }

        public void Dispose() => _stack.Dispose();
    }
}
