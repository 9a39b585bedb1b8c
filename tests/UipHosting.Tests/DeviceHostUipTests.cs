using System;
using System.Collections.Concurrent;
using System.Linq;
using DeviceHost;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using HostRigs;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Implementation;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Factories;
using Xunit;
using ClientAccessControl = Velledex.CCS.Client.Interfaces.IAccessControl;
using LockManagerFactory = Velledex.UIPHosting.LockManagerFactory;
using SubscribeChildrenHandlerLocator = Velledex.UIPHosting.SubscribeChildrenHandlerLocator;

namespace UipHosting.Tests
{
    /// <summary>The tests that start DeviceHost's stack: one at a time (one simulated HART device per process).</summary>
    [CollectionDefinition("Device stack", DisableParallelization = true)]
    public class DeviceStackCollection
    {
    }

    /// <summary>
    /// DeviceHost's stack as it ships (DeviceHost.settings.xml, the simulated HART device PT-301) with the information
    /// model it starts, and a UIP's device access for PT-301 made as the UIP host makes it: 055's
    /// UipSubscriptionManagerFactory and UipDeviceAccessFactory and 139's LockManagerFactory over the information model's
    /// activity managers.
    /// </summary>
    public sealed class UipStackFixture : StartedDeviceStack
    {
        public const string Device = "PT-301";
        public const string LevelDetector = "LT-2140";
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(90);

        public UipStackFixture()
            : base("UipHosting.Tests")
        {
            Access = Create(Device);
            LevelDetectorAccess = Create(LevelDetector);
        }

        internal ListTrace Trace { get; } = new ListTrace();

        public IDeviceAccess Access { get; }

        /// <summary>The same for the simulated level detector LT-2140, whose description holds what the proof-test UIP (083) reads.</summary>
        public IDeviceAccess LevelDetectorAccess { get; }

        private IDeviceAccess Create(string device)
        {
            var context = new CallContext(new UserContext("operator"), "en", 0, "operator");
            var im = Stack.InformationModel;
            var subscriptions = new UipSubscriptionManagerFactory(im.ActivityManager, im.SubscriptionActivityManager, new SubscribeChildrenHandlerLocator(Trace), Trace)
                .Create(new SystemId(device), Context.Online, context);
            return new UipDeviceAccessFactory(Trace, im.ActivityManager)
                .Create(new SystemId(device), Context.Online, context, subscriptions, new LockManagerFactory(im.ActivityManager, Stack.Logger).Create(), Stack.Logger, LaunchSource.External);
        }
    }

    /// <summary>
    /// What a UIP does on PT-301 through 139's device access over the information model DeviceHost starts: read the PV
    /// and the tag, save a value as 083 does under the screen's lock, subscribe the PV, browse
    /// its parameters. Each call is a Begin with an AsyncCallback that ends it, as the UIPs' helpers call them.
    /// </summary>
    [Collection("Device stack")]
    public partial class DeviceHostUipTests : IClassFixture<UipStackFixture>
    {
        private readonly UipStackFixture _stack;

        public DeviceHostUipTests(UipStackFixture stack)
        {
            _stack = stack;
        }

        internal IDeviceModel Model => _stack.Access.DeviceModel;

        internal IDeviceModel LevelDetector => _stack.LevelDetectorAccess.DeviceModel;

        /// <summary>Runs a Begin whose callback calls the End, as a UIP does, and gives the End's result.</summary>
        internal T Call<T>(Func<AsyncCallback, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            var ended = new BlockingCollection<Func<T>>();
            begin(asyncResult =>
            {
                try
                {
                    var result = end(asyncResult);
                    ended.Add(() => result);
                }
                catch (Exception ex)
                {
                    ended.Add(() => throw new Exception("the End call failed", ex));
                }
            });
            Assert.True(ended.TryTake(out var take, UipStackFixture.Timeout), "no callback: " + string.Join(Environment.NewLine, _stack.Trace.Lines.ToArray()));
            return take();
        }

        private FdiList<Fdi.DeviceAccess.ReadResult> Read(params string[] paths) =>
            Call(cb => Model.BeginRead(new FdiList<Fdi.DeviceAccess.ReadSpecifier>(paths.Select(p => new Fdi.DeviceAccess.ReadSpecifier(new NodeSpecifier(p, true), AttributeType.Value))), false, 0, cb, null), Model.EndRead);

        [Fact]
        public void Read_GivesThePvAndTag_AndAMissingParameterNoValue()
        {
            var read = Read("/ParameterSet/pressure", "/ParameterSet/tag", "/ParameterSet/no_such_parameter");
            Assert.Equal(StatusCode.Good, read[0].StatusCode);
            Assert.InRange(Convert.ToDouble(read[0].Value.Value), 45.0, 55.0);   // the simulated device's triangle wave
            Assert.Equal(StatusCode.Good, read[1].StatusCode);
            Assert.Equal("PT-301", Assert.IsType<StringValue>(read[1].Value).Value.TrimEnd());
            Assert.NotEqual(StatusCode.Good, read[2].StatusCode);
            Assert.IsType<NullValue>(read[2].Value);
        }

        [Fact]
        public void BrowseOfTheParameterSet_ListsTheParametersWithTheirNames()
        {
            // each child's name is read as its "Name" attribute, which the information model serves for parameters
            var children = Call(cb => Model.BeginBrowse(new NodeSpecifier("/ParameterSet", true), cb, null), Model.EndBrowse);
            var pressure = Assert.Single(children, c => c.NodePath == "/ParameterSet/pressure");
            Assert.Equal("pressure", pressure.Name);
            Assert.Equal("pressure", pressure.Label);
            Assert.Contains(children, c => c.NodePath == "/ParameterSet/tag" && c.Label == "tag");
        }

        /// <summary>
        /// 083's Save on LT-2140 as its WriteHelper makes it, under the lock the device screen holds for its user: lock node
        /// "", write deviceTestDuration as an Int16, exit the lock on node "", then the value read back READ_ONLY; the
        /// screen's lock is still held after.
        /// </summary>
        [Fact]
        public void UipsSave_UnderTheScreensLock_WritesAndReadsBack_AndLeavesTheScreensLock()
        {
            var screensLock = _stack.Stack.Client.ModelFactory.Create<ClientAccessControl, DeviceSpecifier>(new DeviceSpecifier(new SystemId(UipStackFixture.LevelDetector)), new ModelContext("operator"));
            Assert.True(screensLock.InitLock().Status.IsSuccessful);
            try
            {
                var access = _stack.LevelDetectorAccess.AccessControl;
                var device = new NodeSpecifier(string.Empty, true);
                var duration = new NodeSpecifier("/ParameterSet/deviceTestDuration", true);
                Call(cb => access.BeginInitLock(device, string.Empty, cb, null), r => { access.EndInitLock(r); return true; });
                var written = Call(cb => LevelDetector.BeginWrite(new FdiList<Fdi.DeviceAccess.WriteSpecifier> { new Fdi.DeviceAccess.WriteSpecifier(duration, new IntValue(Convert.ToInt16("120"))) }, false, cb, null), LevelDetector.EndWrite);
                Call(cb => access.BeginExitLock(device, cb, null), r => { access.EndExitLock(r); return true; });
                Assert.Equal(StatusCode.Good, Assert.Single(written).StatusCode);

                var readBack = Call(cb => LevelDetector.BeginRead(new FdiList<Fdi.DeviceAccess.ReadSpecifier> { new Fdi.DeviceAccess.ReadSpecifier(duration, AttributeType.READ_ONLY) }, false, 0, cb, null), LevelDetector.EndRead);
                Assert.Equal(StatusCode.Good, readBack[0].StatusCode);
                Assert.Equal(120, Convert.ToInt32(readBack[0].Value.Value));
                Assert.True(screensLock.ExitLock().Status.IsSuccessful, "the screen's lock was not held after the save");
            }
            finally
            {
                screensLock.ExitLock();
            }
        }

        [Fact]
        public void SubscribedPv_ItsPublicationReachesTheDataChangeCallback()
        {
            var changes = new BlockingCollection<ChangeNotificationData>();
            var subscriptionId = Call(cb => Model.BeginCreateSubscription(1000, (id, values) => { foreach (var value in values) changes.Add(value); }, cb, null), Model.EndCreateSubscription);
            var subscribed = Call(cb => Model.BeginSubscribe(subscriptionId, new FdiList<MonitoredItemSpecifier> { new MonitoredItemSpecifier(new NodeSpecifier("/ParameterSet/pressure", true), AttributeType.Value, 7, 1000) }, false, cb, null), Model.EndSubscribe);
            Assert.Equal(StatusCode.Good, Assert.Single(subscribed).ResultCode);

            // the first value, then the changes the polls of the simulated device's triangle wave find
            var values = new System.Collections.Generic.HashSet<double>();
            var until = DateTime.UtcNow + UipStackFixture.Timeout;
            while (values.Count < 2 && changes.TryTake(out var change, until - DateTime.UtcNow < TimeSpan.Zero ? TimeSpan.Zero : until - DateTime.UtcNow))
            {
                Assert.Equal(7u, change.ClientHandle);
                Assert.Equal(StatusCode.Good, change.StatusCode);
                Assert.InRange(Convert.ToDouble(change.Value.Value), 45.0, 55.0);
                values.Add(Convert.ToDouble(change.Value.Value));
            }
            Assert.True(values.Count >= 2, values.Count + " value(s) of the PV reached the UIP: " + string.Join(Environment.NewLine, _stack.Trace.Lines.ToArray()));
        }
    }
}
