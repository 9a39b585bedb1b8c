/*
 * Test doubles shared by the common screen tests. ListLogger keeps every entry; Member records
 * what the messenger delivers; Node is a fixed HART node whose tag is its system id.
 * HostAccessServices answers permissions from three id sets and throws for failing ids.
 * ScanningDevice is a Moq online view that also implements IScannable, remembers the one
 * subscriber it is given and pushes progress to it on each Start, Step and Report. ModelFactory
 * hands out that view for its device's id, which is how the progress tracker reaches it.
 */
using System;
using System.Collections.Generic;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Models;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ScanDeviceProgress;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;

namespace DeviceScreensCommon.Tests
{
    /// <summary>Keeps what the code logs.</summary>
    internal sealed class ListLogger : ILogger
    {
        /// <summary>
        /// Locked on both add and read, so tests may read while background work still logs.
        /// </summary>
        private readonly List<LogEntry> entries = new List<LogEntry>();

        /// <summary>
        /// Returns a copy made under the lock, so enumerating it never clashes with a concurrent
        /// Log; entries added later don't appear in a copy already taken.
        /// </summary>
        public List<LogEntry> Entries
        {
            get
            {
                lock (entries)
                {
                    return new List<LogEntry>(entries);
                }
            }
        }

        public bool ShouldLog(LogEntry entry) => true;

        public void Log(LogEntry entry)
        {
            lock (entries)
            {
                entries.Add(entry);
            }
        }

        /// <summary>
        /// The format and its arguments are dropped; the entry's own message is what tests read.
        /// </summary>
        public void LogFormat(LogEntry entry, string format, params object[] args) => Log(entry);
    }

    /// <summary>A screen part on the messenger: keeps each message it receives.</summary>
    internal sealed class Member : IMessengerMember
    {
        public Member(MessengerName name)
        {
            MemberName = name;
        }

        /// <summary>
        /// Each delivery in arrival order, as a tuple so tests compare type and payload together.
        /// The list isn't locked, so it suits sends that are awaited before reading.
        /// </summary>
        public readonly List<(MessageType Type, object Message)> Received = new List<(MessageType, object)>();

        public MessengerName MemberName { get; }

        /// <summary>
        /// Set by the messenger: the messenger tests expect Register to fill it and Unregister or
        /// Dispose to clear it.
        /// </summary>
        public IDeviceMessenger Messenger { get; set; }

        public void Receive(MessageType type, object message) => Received.Add((type, message));
    }

    /// <summary>The node details the host hands to a screen.</summary>
    internal sealed class Node : INodeDetails
    {
        /// <summary>
        /// The id serves as both system id and device tag, e.g. Node("PT-301", Online) appears as
        /// "Device Tag PT-301" in error texts.
        /// </summary>
        public Node(string id, ViewDataSource source)
        {
            NodeSystemId = new SystemId(id);
            NodeViewDataSource = source;
            DeviceTag = id;
        }

        public SystemId NodeSystemId { get; }
        public ViewDataSource NodeViewDataSource { get; set; }
        public bool IsSisLocked { get; set; }
        public bool IsHighLatency { get; set; }
        public IDeviceConnectionStatus DeviceConnectionStatus { get; set; }
        public DateTime AuditTrailSelecteDateTime { get; set; }
        public string DeviceTag { get; }
        public string DeviceType => "HART";
        public string DeviceRevision => "1";
        public string Description => string.Empty;
        public Protocol DeviceProtocol => Protocol.Hart;
        public string PartNumber => null;
        /// <summary>
        /// Nodes are equal by system id alone, whatever their source; null is never equal.
        /// </summary>
        public bool Equals(INodeSpecifier other) => other != null && NodeSystemId.Equals(other.NodeSystemId);
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The host's device access service: the user's read and write permission per device, or a
    /// failure for a device whose permission can't be had.
    /// </summary>
    internal sealed class HostAccessServices : IDeviceAccessServices
    {
        /// <summary>
        /// Device ids, compared against SystemId.ToString(), with read, write or failing access; a
        /// device may be in several sets.
        /// </summary>
        public readonly HashSet<string> Readable = new HashSet<string>();
        public readonly HashSet<string> Writable = new HashSet<string>();
        public readonly HashSet<string> Failing = new HashSet<string>();

        public IDevicePermissionResult CanReadFromDevice(INodeSpecifier nodeSpecifier)
        {
            string id = nodeSpecifier.NodeSystemId.ToString();
            // A failing id throws before the sets are checked, so Failing overrides Readable and
            // Writable.
            if (Failing.Contains(id))
            {
                throw new TimeoutException("permission server timed out");
            }

            // An id missing from Readable gets HasNoPermission with UserHasNoReadPermission, not
            // an exception.
            return Readable.Contains(id)
                ? new DevicePermissionResult { Permission = DevicePermission.HasPermission, Reason = DevicePermissionReason.UserHasPermission }
                : new DevicePermissionResult { Permission = DevicePermission.HasNoPermission, Reason = DevicePermissionReason.UserHasNoReadPermission };
        }

        public IDevicePermissionResult CanWriteOnDevice(SystemId systemId, ViewDataSource viewDataSource)
        {
            string id = systemId.ToString();
            if (Failing.Contains(id))
            {
                throw new TimeoutException("permission server timed out");
            }

            return Writable.Contains(id)
                ? new DevicePermissionResult { Permission = DevicePermission.HasPermission, Reason = DevicePermissionReason.UserHasPermission }
                : new DevicePermissionResult { Permission = DevicePermission.HasNoPermission, Reason = DevicePermissionReason.UserHasNoWritePermission };
        }

        /// <summary>
        /// ConvertAll lets the first exception escape, so one failing or null node ends the whole
        /// batch with no list returned.
        /// </summary>
        public List<IDevicePermissionResult> CanReadFromDevices(List<INodeSpecifier> nodes)
        {
            return nodes.ConvertAll(CanReadFromDevice);
        }
    }

    /// <summary>
    /// A device's online view while the device is scanned: it counts scanned parameters and pushes
    /// each step to its subscriber, as the client model does.
    /// </summary>
    internal sealed class ScanningDevice
    {
        /// <summary>
        /// The subscriber from the latest subscribe call; it is null before subscribing and after
        /// unsubscribing, and Push then does nothing.
        /// </summary>
        private IPublishing<PublishScanDeviceProgressResult, SubscribeToModelGoneResult> subscriber;

        public ScanningDevice(string id, int scannable)
        {
            SystemId = new SystemId(id);
            Scannable = scannable;
            // The mock also implements IScannable through As, so code that casts the online view
            // to IScannable finds the scan members.
            var view = new Mock<IOnlineDeviceView>();
            var scan = view.As<IScannable>();
            // The lambda form of Returns builds the progress from the counts at each call, not
            // those at setup.
            scan.Setup(s => s.GetScanDeviceProgress()).Returns(() => new SingleResult<ScanDeviceProgress>(Progress()));
            // Subscribing replaces any earlier subscriber and always returns the same id, scan-1.
            scan.Setup(s => s.SubscribeToScanDeviceProgress(It.IsAny<IPublishing<PublishScanDeviceProgressResult, SubscribeToModelGoneResult>>(), It.IsAny<object>()))
                .Returns((IPublishing<PublishScanDeviceProgressResult, SubscribeToModelGoneResult> callback, object state) =>
                {
                    subscriber = callback;
                    return new SingleResult<SubscriptionId>(SubscriptionId);
                });
            // Unsubscribing records the id, drops the subscriber and answers with the id's SubId
            // text.
            scan.Setup(s => s.UnsubscribeToScanDeviceProgress(It.IsAny<SubscriptionId>()))
                .Returns((SubscriptionId id) =>
                {
                    Unsubscribed.Add(id);
                    subscriber = null;
                    return new SingleResult<string>(id.SubId);
                });
            View = view.Object;
        }

        public SystemId SystemId { get; }
        public int Scannable { get; }
        public int Scanned { get; private set; }
        public bool InProgress { get; private set; }
        public IOnlineDeviceView View { get; }
        /// <summary>
        /// The same id for every subscription, so repeated Track calls see scan-1 each time.
        /// </summary>
        public SubscriptionId SubscriptionId { get; } = new SubscriptionId("scan-1", new SystemId("PT-301"));
        public readonly List<SubscriptionId> Unsubscribed = new List<SubscriptionId>();

        public bool HasSubscriber => subscriber != null;

        /// <summary>
        /// Restarts from zero and pushes 0 of Scannable, in progress.
        /// </summary>
        public void Start()
        {
            Scanned = 0;
            InProgress = true;
            Push();
        }

        /// <summary>Scans the next parameters; the scan ends when all are scanned.</summary>
        public void Step(int count)
        {
            // Clamped at Scannable: with 10 scannable and 7 scanned, Step(4) gives 10, not 11, and
            // ends the scan.
            Scanned = Math.Min(Scannable, Scanned + count);
            InProgress = Scanned < Scannable;
            Push();
        }

        /// <summary>Pushes the current progress again, unchanged.</summary>
        public void Report() => Push();

        public void SubscriptionGone()
        {
            // Tells the current subscriber its subscription is gone, with an Error status and the
            // same id.
            subscriber.NotifySubscriptionGone(new SubscribeToModelGoneResult { SubscriptionId = SubscriptionId, Status = new Status(null, StatusType.Error, false) });
        }

        private ScanDeviceProgress Progress() => new ScanDeviceProgress(Scannable, Scanned, InProgress);

        private void Push()
        {
            // Publishes on the caller's thread before returning; with no subscriber nothing
            // happens.
            subscriber?.Publish(new PublishScanDeviceProgressResult
            {
                Status = new Status(null, StatusType.OK, true),
                SubscriptionId = SubscriptionId,
                ScanDeviceProgressResult = new SingleResult<ScanDeviceProgress>(Progress())
            });
        }
    }

    /// <summary>The client's model factory: hands out the online view of the one device it knows.</summary>
    internal sealed class ModelFactory : IModelFactory
    {
        private readonly ScanningDevice device;

        public ModelFactory(ScanningDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// The factory has no providers, and registering one throws NotSupportedException.
        /// </summary>
        public IEnumerable<IModelProvider> Providers => new IModelProvider[0];

        public void RegisterProvider(IModelProvider provider) => throw new NotSupportedException();

        public void ReRegisterProvider(IModelProvider provider) => throw new NotSupportedException();

        public TModel Create<TModel, TSpecifier>(TSpecifier specifier, IModelContext modelContext)
            where TModel : class, IModel
            where TSpecifier : IModelSpecifier
        {
            // Only a DeviceSpecifier whose system id matches the device gets the view; any other
            // specifier throws ArgumentException.
            var systemSpecifier = specifier as Velledex.CCS.Client.Interfaces.Specifiers.DeviceSpecifier;
            if (systemSpecifier == null || !device.SystemId.Equals(systemSpecifier.SystemIdentification))
            {
                throw new ArgumentException("unknown device");
            }

            // "as TModel" yields null when the requested model type is not one the mock
            // implements.
            return device.View as TModel;
        }

        /// <summary>
        /// Only the synchronous Create is available; both asynchronous members throw
        /// NotSupportedException.
        /// </summary>
        public IAsyncResult BeginCreate<TModel, TSpecifier>(TSpecifier specifier, IModelContext modelContext, AsyncCallback callback, object state)
            where TModel : class, IModel
            where TSpecifier : IModelSpecifier => throw new NotSupportedException();

        public TModel EndCreate<TModel>(IAsyncResult ar) where TModel : class, IModel => throw new NotSupportedException();
    }
}
