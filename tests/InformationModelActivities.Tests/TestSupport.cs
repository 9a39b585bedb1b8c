/*
 * Supplies the in-memory pieces the activity tests build on. Wait turns a hang into a failed
 * assertion, TestUser compares users by instance, RecordingLogger keeps every entry, and Pool
 * discards queue and timing diagnostics. Activities.Dispatcher builds a RequestDispatcher with
 * only the services a test hands in. NodeTable is the address space: it holds nodes by node id and
 * resolves a relative path one reference at a time, so every node along a path must have been
 * added to it. TestDeviceNode grants status only to its lock owner and throws
 * NotSupportedException for lock and edit-mode calls, while HartDevices reports HART for every
 * device.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.InformationModel.Implementation;
using Xunit;

namespace InformationModelActivities.Tests
{
    internal static class Wait
    {
        /// <summary>
        /// A hung operation fails its test after one minute instead of leaving the run stuck.
        /// </summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// WaitOne returns false on timeout, so Assert.True fails with the message; no End method
        /// is called here, so the caller must still call the matching End to get the result or the
        /// exception.
        /// </summary>
        public static void For(IAsyncResult asyncResult) =>
            Assert.True(asyncResult.AsyncWaitHandle.WaitOne(Timeout), "the operation did not complete");
    }

    internal class TestUser : IUserContext
    {
        /// <summary>
        /// Two users are equal only when they are the same instance, so a second new TestUser never
        /// matches a device's lock owner; the lock-refusal test depends on this.
        /// </summary>
        public bool IsEqual(IUserContext other) => ReferenceEquals(this, other);
    }

    internal class RecordingLogger : ILogger
    {
        /// <summary>
        /// The only store, and nothing is ever removed; ShouldLog accepts every entry, so every Log
        /// call adds one.
        /// </summary>
        public readonly List<LogEntry> Entries = new List<LogEntry>();
        public bool ShouldLog(LogEntry entry) => true;
        /// <summary>
        /// The list is locked because entries can arrive from the pool's worker threads while a
        /// test reads it.
        /// </summary>
        public void Log(LogEntry entry) { lock (Entries) Entries.Add(entry); }
        /// <summary>
        /// The format and arguments are dropped; only the entry is recorded.
        /// </summary>
        public void LogFormat(LogEntry entry, string format, params object[] args) => Log(entry);
    }

    /// <summary>The private thread pool the information model runs its activities on (diagnostics dropped).</summary>
    internal class Pool : PrivateThreadPoolWithQueue
    {
        public Pool(ILogger logger) : base(4, "IM.Test", logger) { }
        /// <summary>
        /// These overrides have empty bodies, so queue sizes and operation timings are not recorded
        /// anywhere.
        /// </summary>
        protected override void RecordQueueInfo(int queueSize, int workerSize) { }
        public override void RecordEvent(SystemId sId, CallContext context, DateTime startTime, DateTime endTime, string operation) { }
    }

    internal static class Activities
    {
        /// <summary>
        /// 131's RequestDispatcher as the bootstrapper wires it: the activity builder of ActivityExecutor, given
        /// the address space and subscription manager afterwards; services an activity under test does not use are null.
        /// </summary>
        public static RequestDispatcher Dispatcher(IAddressSpace space, ILogger logger, ISubscriptionManager subscriptions = null,
            IConfigurationSettings configurationSettings = null, ICommunicationManager communicationManager = null, IProtocolProvider protocols = null)
        {
            // Arguments are positional: the logger is second, configuration settings third, the
            // communication manager ninth and the protocol provider eleventh, and every other
            // argument is null.
            var dispatcher = new RequestDispatcher(null, logger, configurationSettings, null, null, null, null, null, communicationManager, null, protocols, null);
            dispatcher.SetAddressSpace(space);
            // A null subscription manager is passed on as it is.
            dispatcher.SetSubscriptionManager(subscriptions);
            return dispatcher;
        }
    }

    /// <summary>Nodes found by their node id; relative paths are resolved from there by browse name.</summary>
    internal class NodeTable : IAddressSpace
    {
        /// <summary>
        /// Both the node-id lookup and the system-id scan below read this dictionary.
        /// </summary>
        private readonly Dictionary<NodeId, INode> nodes = new Dictionary<NodeId, INode>();

        public NodeTable(INode root)
        {
            RootNode = root;
            // The root is registered like any other node, so GetNode can return it by its own id.
            Add(root);
        }

        public INode RootNode { get; }

        /// <summary>
        /// Assigning through the indexer means a second node with an equal id replaces the first
        /// instead of throwing.
        /// </summary>
        public void Add(INode node) => nodes[node.NodeId] = node;

        public INode GetNode(NodeRelativePath nodeRelativePath, CallContext callContext)
        {
            // The path starts at its own node id, which must already be in the table.
            var node = GetNode(nodeRelativePath.NodeId);
            // Empty segments are dropped, so "/" or "" returns the start node itself, and "a/b"
            // follows reference a and then b from a's target.
            foreach (var name in nodeRelativePath.RelativePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each step asks the current node for its reference by browse name, then looks the
                // target up here; a target that was never added throws NodeNotFound even though
                // the reference exists.
                node = GetNode(node.GetReference(name, callContext).Target.NodeId);
            }
            return node;
        }

        public INode GetNode(NodeId nodeId)
        {
            // A missing id is reported as a StatusException with a Bad NodeNotFound status, never
            // as a null return.
            if (!nodes.TryGetValue(nodeId, out var node))
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.NodeNotFound, StatusType.Bad, false), "no node " + nodeId);
            }
            return node;
        }

        public INode GetNode(SystemId systemId)
        {
            // This is a linear scan; the first access-control node with a matching system id is
            // returned, so with duplicate system ids the dictionary's enumeration order decides
            // which one.
            foreach (var node in nodes.Values)
            {
                if (node is IAccessControlNode device && device.SystemId == systemId)
                {
                    return node;
                }
            }
            // When no device matches, the code is InformationModelNotFound rather than
            // NodeNotFound.
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InformationModelNotFound, StatusType.Bad, false), "no device " + systemId);
        }
    }

    internal class PlainNode : BaseNode
    {
        /// <summary>
        /// The name serves as node id, browse name and a one-level browse path; without an
        /// attribute manager, one is built with its own logger and HartDevices.
        /// </summary>
        public PlainNode(string name, IAttributeProviderManager attributes = null)
            : base(new NodeData { NodeId = new NodeId(name), BrowseName = name, BrowsePath = "/" + name, TypeDefinition = new BaseObjectType() },
                  null, new ReferenceProviderManager(), attributes ?? new AttributeProviderManager(new RecordingLogger(), new HartDevices()))
        {
        }
    }

    /// <summary>
    /// A device node of the address space: a system id, its lock owner (the transfer check) and its
    /// session; what the activities under test do not use is not supported.
    /// </summary>
    internal class TestDeviceNode : BaseNode, IDeviceNode
    {
        /// <summary>
        /// The node id is "device-" plus the system id, for example "device-PT-301", while the
        /// browse name is the bare system id under /Objects/DeviceSet.
        /// </summary>
        public TestDeviceNode(string systemId, IUserContext lockOwner, IActionController session = null)
            : base(new NodeData { NodeId = new NodeId("device-" + systemId), BrowseName = systemId, BrowsePath = "/Objects/DeviceSet/" + systemId, TypeDefinition = new BaseObjectType() },
                  null, new ReferenceProviderManager(), new AttributeProviderManager(new RecordingLogger(), null))
        {
            SystemId = new SystemId(systemId);
            LockOwner = lockOwner;
            Session = session;
        }

        public SystemId SystemId { get; }
        public IUserContext LockOwner { get; }
        public IActionController Session { get; }

        /// <summary>
        /// The result is Good only for the exact lock-owner instance; any other user gets Bad
        /// NotLockOwner.
        /// </summary>
        public Status GetStatus(IUserContext userContext) => LockOwner.IsEqual(userContext)
            ? new Status(null, StatusType.Good, true)
            : new Status(StatusCodes.InformationModelStatus.NotLockOwner, StatusType.Bad, false);

        public void Lock(IUserContext userContext) => throw new NotSupportedException();
        public void Unlock(IUserContext userContext) => throw new NotSupportedException();
        public Status Status() => throw new NotSupportedException();
        /// <summary>
        /// From here on, members either throw NotSupportedException or answer with fixed values
        /// (Normal, None) and ignore handler registrations.
        /// </summary>
        public DeviceNodeState NodeState() => DeviceNodeState.Normal;
        public IAsyncResult BeginEnterEditMode(CallContext callContext, AsyncCallback callback, object state) => throw new NotSupportedException();
        public Status EndEnterEditMode(IAsyncResult ar) => throw new NotSupportedException();
        public IAsyncResult BeginExitEditMode(string reason, CallContext callContext, AsyncCallback callback, object state) => throw new NotSupportedException();
        public CommitViewState EndExitEditMode(IAsyncResult ar) => throw new NotSupportedException();
        public IAsyncResult BeginAbortEditMode(CallContext callContext, AsyncCallback callback, object state) => throw new NotSupportedException();
        public Status EndAbortEditMode(IAsyncResult ar) => throw new NotSupportedException();
        public IAsyncResult BeginLock(CallContext callContext, AsyncCallback callback, object state) => throw new NotSupportedException();
        public Status EndLock(IAsyncResult ar) => throw new NotSupportedException();
        public IAsyncResult BeginUnlock(CallContext callContext, AsyncCallback callback, object state) => throw new NotSupportedException();
        public Status EndUnlock(IAsyncResult ar) => throw new NotSupportedException();
        public IAsyncResult BeginBreakLock(CallContext callContext, AsyncCallback callback, object state) => throw new NotSupportedException();
        public Status EndBreakLock(IAsyncResult ar) => throw new NotSupportedException();
        public void AddEditModeChanged(EventHandler<ValueEventArgs<IEditableNode>> handler) { }
        public void RemoveEditModeChanged(EventHandler<ValueEventArgs<IEditableNode>> handler) { }
        public EditModeState GetEditMode() => EditModeState.None;
        public void AddLockChanged(EventHandler<ValueEventArgs<ILockable>> handler) { }
        public void RemoveLockChanged(EventHandler<ValueEventArgs<ILockable>> handler) { }
        public LockStatus GetLockStatus() => throw new NotSupportedException();
    }

    /// <summary>Every device speaks HART.</summary>
    internal class HartDevices : IDeviceInformationService
    {
        /// <summary>
        /// The system id is ignored; every call returns a successful result carrying
        /// HartProtocol(7).
        /// </summary>
        public GetProtocolResult GetProtocol(SystemId systemId) =>
            new GetProtocolResult(new Status(null, StatusType.Success, true), new HartProtocol(7));

        public GetDeviceTypeInformationResult GetDeviceTypeInformation(SystemId systemId) => throw new NotSupportedException();
    }
}
