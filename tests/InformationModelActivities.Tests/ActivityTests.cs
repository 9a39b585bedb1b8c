using System;
using System.Collections.Generic;
using System.Threading;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Moq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Configuration.Interfaces;
using Xunit;
using SendRequestSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.SendRequestSpecifier;
using CommRequestResult = Velledex.CCS.Configuration.Interfaces.Results.CommRequestResult;
using SendCommRequestResult = Velledex.CCS.Configuration.Interfaces.Results.SendCommRequestResult;
using ConfigurationScanDeviceResult = Velledex.CCS.Configuration.Interfaces.Results.ScanDeviceResult;
using ConfigurationScanDeviceSpecifier = Velledex.CCS.Configuration.Interfaces.Specifiers.ScanDeviceSpecifier;
using ScanDeviceSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.ScanDeviceSpecifier;
using BrowseSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.BrowseSpecifier;
using ReadSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.ReadSpecifier;

namespace InformationModelActivities.Tests
{
    /// <summary>
    /// How activities run: on the session of the device they target, which direct access holds back; the caller
    /// always gets a result of the kind it asked for; the device action manager's gates for direct access and scans.
    /// </summary>
    public class ActivityTests
    {
        private static readonly CallContext Context = new CallContext(new TestUser(), "en", 0, "operator");

        /// <summary>A value read that the test lets complete.</summary>
        private class HeldValue : IAttributeProvider
        {
            public readonly ManualResetEventSlim Started = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim();

            public IEnumerable<string> GetReadableAttributes() => new[] { "Value" };

            public IAsyncResult BeginReadAttributes(InternalReadSpecifier specifier, AsyncCallback callback, object state)
            {
                var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
                Started.Set();
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    Release.Wait(Wait.Timeout);
                    asyncResult.SetAsCompleted(new[] { new AttributeReadResult { AttributeName = "Value", AttributeValue = 1f, Status = new Status(null, StatusType.Good, true) } }, null, false);
                });
                return asyncResult;
            }

            public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult) => ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
        }

        [Fact]
        public void DirectAccess_WaitsForRunningActivities_ThenRefusesNewOnesUntilItStops()
        {
            var logger = new RecordingLogger();
            var session = new ActivityDispatcher2(logger);
            var device = new TestDeviceNode("PT-301", new TestUser(), session);
            var value = new HeldValue();
            var parameter = new PlainNode("PV");
            parameter.AttributeService().AddAttributeProviders(new IAttributeProvider[] { value });
            var space = new NodeTable(device);
            space.Add(parameter);
            var table = Activities.Dispatcher(space, logger);
            using (var pool = new Pool(logger))
            {
                var manager = new ActivityManager(space, new ActivityExecutor(table, new DeviceActivityStarter(space), pool, logger), logger);

                var read = manager.BeginRead(new ReadSpecifier(parameter.NodeId, "/", new[] { "Value" }, Context, device.SystemId), _ => { }, null);
                Assert.True(value.Started.Wait(Wait.Timeout));
                var start = session.BeginStart(_ => { }, null);
                Assert.False(start.IsCompleted);
                var stop = session.BeginStop(_ => { }, null);
                Assert.Equal(StatusCodes.InformationModelStatus.DirectAccessStartPending, session.EndStop(stop).StatusData);

                value.Release.Set();
                Wait.For(start);
                Assert.True(session.EndStart(start).IsSuccessful);
                Assert.True(manager.EndRead(read).Status.IsSuccessful);

                var refused = manager.BeginBrowse(new BrowseSpecifier(device.NodeId, "/", Context, device.SystemId), _ => { }, null);
                Wait.For(refused);
                BrowseResult refusedResult = manager.EndBrowse(refused);
                Assert.Equal(StatusCodes.InformationModelStatus.DirectAccessEnabled, refusedResult.Status.StatusData);
                Assert.Equal(device.SystemId, refusedResult.Id);
                Assert.Equal(StatusCodes.InformationModelStatus.DirectAccessAlreadyEnabled, session.EndStart(session.BeginStart(_ => { }, null)).StatusData);

                Assert.True(session.EndStop(session.BeginStop(_ => { }, null)).IsSuccessful);
                var browse = manager.BeginBrowse(new BrowseSpecifier(device.NodeId, "/", Context, device.SystemId), _ => { }, null);
                Wait.For(browse);
                Assert.True(manager.EndBrowse(browse).Status.IsSuccessful);
            }
        }

        [Fact]
        public void ScanOfANodeThatCannotScan_AnswersTheCallerWithAScanResult()
        {
            var logger = new RecordingLogger();
            var device = new TestDeviceNode("PT-301", new TestUser());
            var space = new NodeTable(device);
            var table = Activities.Dispatcher(space, logger);
            using (var pool = new Pool(logger))
            {
                var manager = new ActivityManager(space, new ActivityExecutor(table, new DeviceActivityStarter(space), pool, logger), logger);

                var pending = manager.BeginScanDevice(new ScanDeviceSpecifier(device.NodeId, "/", Context, device.SystemId), _ => { }, null);

                Wait.For(pending);
                ScanDeviceResult result = manager.EndScanDevice(pending);
                Assert.Equal(StatusCodes.InformationModelStatus.OperationNotSupported, result.Status.StatusData);
                Assert.Equal(device.SystemId, result.Id);
            }
        }

        /// <summary>A device view that scans the device; each scan waits until the test completes it.</summary>
        private class Scanner : ActionDispatcher
        {
            public readonly List<AsyncResult<ConfigurationScanDeviceResult>> Scans = new List<AsyncResult<ConfigurationScanDeviceResult>>();

            public IAsyncResult BeginScanDevice(ConfigurationScanDeviceSpecifier specifier, AsyncCallback callback, object asyncState)
            {
                var asyncResult = new AsyncResult<ConfigurationScanDeviceResult>(callback, asyncState);
                lock (Scans) Scans.Add(asyncResult);
                return asyncResult;
            }

            public ConfigurationScanDeviceResult EndScanDevice(IAsyncResult asyncResult) => ((AsyncResult<ConfigurationScanDeviceResult>)asyncResult).EndInvoke();
        }

        private static DeviceActionManager ActionManager(Pool pool, RecordingLogger logger) =>
            new DeviceActionManager(logger, pool, null, null, null, null, null);

        [Fact]
        public void ScansArrivingWhileOneRuns_ShareItsResult()
        {
            var logger = new RecordingLogger();
            using (var pool = new Pool(logger))
            {
                var actions = ActionManager(pool, logger);
                var scanner = new Scanner();
                var specifier = new ConfigurationScanDeviceSpecifier(new SystemId("PT-301"), Context);

                var first = actions.BeginScan(scanner, specifier, _ => { }, null);
                var second = actions.BeginScan(scanner, specifier, _ => { }, null);

                Assert.Single(scanner.Scans);
                Assert.False(first.IsCompleted || second.IsCompleted);
                var scanned = new ConfigurationScanDeviceResult(new Status(null, StatusType.Good, true));
                scanner.Scans[0].SetAsCompleted(scanned, null, false);
                Wait.For(first);
                Wait.For(second);
                Assert.Same(scanned, actions.EndScan(first));
                Assert.Same(scanned, actions.EndScan(second));

                var third = actions.BeginScan(scanner, specifier, _ => { }, null);
                Assert.Equal(2, scanner.Scans.Count);
                Assert.False(third.IsCompleted);
            }
        }

        [Fact]
        public void LeavingDirectAccessWhileAScanRuns_StartsNeitherTheScanAgainNorTheWaitingDirectAccess()
        {
            var logger = new RecordingLogger();
            using (var pool = new Pool(logger))
            {
                var actions = ActionManager(pool, logger);
                var scanner = new Scanner();
                var device = new SystemId("PT-301");
                var scan = actions.BeginScan(scanner, new ConfigurationScanDeviceSpecifier(device, Context), _ => { }, null);

                Assert.False(actions.EndScanDevice(actions.BeginScanDevice(device, Context, _ => { }, null)).IsSuccessful);
                Assert.Single(scanner.Scans);
                var enter = actions.BeginStartManager(_ => { }, null);
                Assert.False(actions.EndScanDevice(actions.BeginScanDevice(device, Context, _ => { }, null)).IsSuccessful);
                Assert.False(enter.IsCompleted);

                scanner.Scans[0].SetAsCompleted(new ConfigurationScanDeviceResult(new Status(null, StatusType.Good, true)), null, false);
                Wait.For(scan);
                Wait.For(enter);
                Assert.True(actions.EndStartManager(enter).IsSuccessful);
            }
        }

        /// <summary>A device whose exit edits wait until the test completes them.</summary>
        private class ExitEditDevice : TestDeviceNode, IAccessControlNode
        {
            public readonly List<AsyncResult<CommitViewState>> ExitEdits = new List<AsyncResult<CommitViewState>>();

            public ExitEditDevice() : base("PT-301", new TestUser()) { }

            public new IAsyncResult BeginExitEditMode(string reason, CallContext callContext, AsyncCallback callback, object state)
            {
                var asyncResult = new AsyncResult<CommitViewState>(callback, state);
                lock (ExitEdits) ExitEdits.Add(asyncResult);
                return asyncResult;
            }

            public new CommitViewState EndExitEditMode(IAsyncResult ar) => ((AsyncResult<CommitViewState>)ar).EndInvoke();
        }

        [Fact]
        public void ExitEditRefusedAsBusy_LeavesTheWaitingExitEditToStartAfterTheScan_AndHoldsLaterScansBack()
        {
            var logger = new RecordingLogger();
            using (var pool = new Pool(logger))
            {
                var actions = ActionManager(pool, logger);
                var scanner = new Scanner();
                var device = new ExitEditDevice();
                var specifier = new ConfigurationScanDeviceSpecifier(device.SystemId, Context);
                actions.BeginScan(scanner, specifier, _ => { }, null);

                var waiting = actions.BeginTransferConfig(device, "done", Context, _ => { }, null);
                var refused = actions.BeginTransferConfig(device, "done", Context, _ => { }, null);
                Assert.Equal(StatusCodes.InformationModelStatus.DeviceBusy, actions.EndTransferConfig(refused).Status.StatusData);
                scanner.Scans[0].SetAsCompleted(new ConfigurationScanDeviceResult(new Status(null, StatusType.Good, true)), null, false);

                Assert.Single(device.ExitEdits);
                actions.BeginScan(scanner, specifier, _ => { }, null);
                Assert.Single(scanner.Scans);
                var committed = new CommitViewState { Status = new Status(null, StatusType.Good, true) };
                device.ExitEdits[0].SetAsCompleted(committed, null, false);
                Wait.For(waiting);
                Assert.Same(committed, actions.EndTransferConfig(waiting));
                Assert.Equal(2, scanner.Scans.Count);
            }
        }

        /// <summary>Browse paths of reply parameters, resolved when the test completes them.</summary>
        private class HeldPaths : IParameterBrowsePathBuilder
        {
            public AsyncResult<List<string>> Pending;

            public IAsyncResult BeginGetEditBrowsePaths(IViewNode viewNode, IConfigurationManager configurationManager, CallContext callContext,
                IEnumerable<DdItemReferenceIdentifier> refIds, AsyncCallback callBack, object state) =>
                Pending = new AsyncResult<List<string>>(callBack, state);

            public List<string> EndGetEditBrowsePaths(IAsyncResult ar) => ((AsyncResult<List<string>>)ar).EndInvoke();

            public List<string> GetEditBrowsePaths(IViewNode viewNode, IConfigurationManager configurationManager, CallContext callContext,
                IEnumerable<DdItemReferenceIdentifier> refIds) => throw new NotSupportedException();

            public string BuildRelativeBrowsePath(IEnumerable<Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference> ancestorReferences) => throw new NotSupportedException();

            public void RegisterSet(string setToRegister) => throw new NotSupportedException();
        }

        [Fact]
        public void SendRequest_WhoseReplyPathsCannotBeResolved_CompletesWithThatFailure()
        {
            var view = new Mock<DeviceOnlineViewNode>();
            view.Setup(v => v.ConfigurationManager).Returns(new Mock<IConfigurationManager>().Object);
            var reply = new SendCommRequestResult(new Status(null, StatusType.Good, true),
                new[] { new CommRequestResult(new ItemKeywordReferenceIdentifier(ItemTypeEnum.Keyword), null) });
            view.Setup(v => v.BeginSendRequest(It.IsAny<SendCommRequestSpecifier>(), It.IsAny<AsyncCallback>(), It.IsAny<object>()))
                .Returns((SendCommRequestSpecifier specifier, AsyncCallback callback, object state) =>
                {
                    var sent = new AsyncResult<SendCommRequestResult>(callback, state);
                    sent.SetAsCompleted(reply, null, true);
                    return sent;
                });
            view.Setup(v => v.EndSendRequest(It.IsAny<IAsyncResult>())).Returns((IAsyncResult ar) => ((AsyncResult<SendCommRequestResult>)ar).EndInvoke());
            var space = new Mock<IAddressSpace>();
            space.Setup(s => s.GetNode(It.IsAny<NodeRelativePath>(), It.IsAny<CallContext>())).Returns(view.Object);
            var paths = new HeldPaths();
            var activity = new SendRequestActivity(space.Object, new SendRequestSpecifier(new NodeId("online"), "/", Context, new HartSendRequestPayload(3, 0), new SystemId("PT-301")),
                null, paths, new RecordingLogger());
            SendRequestResult result = null;
            activity.Finished += (s, e) => result = (SendRequestResult)e.GetValue().Result;

            activity.Invoke();
            var notFound = new Status(StatusCodes.InformationModelStatus.NodeNotFound, StatusType.Bad, false);
            paths.Pending.SetAsCompleted(null, new StatusException(notFound, "no ancestors of the reply parameter"), false);

            Assert.NotNull(result);
            Assert.Same(notFound, result.Status);
        }

        [Fact]
        public void DirectAccess_IsEnteredOnce_RefusesScans_AndCanOnlyBeLeftWhileActive()
        {
            var logger = new RecordingLogger();
            using (var pool = new Pool(logger))
            {
                var actions = ActionManager(pool, logger);
                var device = new SystemId("PT-301");

                Assert.True(actions.EndStartManager(actions.BeginStartManager(_ => { }, null)).IsSuccessful);
                Assert.Equal(StatusCodes.InformationModelStatus.DirectAccessInProgress, actions.EndStartManager(actions.BeginStartManager(_ => { }, null)).StatusData);
                var scan = actions.BeginScan(new Scanner(), new ConfigurationScanDeviceSpecifier(device, Context), _ => { }, null);
                Assert.Equal(StatusCodes.InformationModelStatus.DeviceBusy, actions.EndScan(scan).Status.StatusData);

                Assert.True(actions.EndScanDevice(actions.BeginScanDevice(device, Context, _ => { }, null)).IsSuccessful);
                Assert.False(actions.EndScanDevice(actions.BeginScanDevice(device, Context, _ => { }, null)).IsSuccessful);
                Assert.True(actions.EndStartManager(actions.BeginStartManager(_ => { }, null)).IsSuccessful);
            }
        }
    }
}
