/*
 * Supplies the test doubles the online tests build their objects from. They are a logger that
 * keeps every entry, a user context equal only to itself and a device information service
 * answering from an in-memory table. There is also a request serving a fixed set of references, a
 * request-context factory, a thread pool that holds its work instead of running it, and the
 * simulated HART device's item ids. The extern alias names the assembly that supplies
 * HandledRequest and IReferenceRequestSource.
 */
extern alias ConfigurationCommon;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;

namespace Online.Tests
{
    internal class RecordingLogger : ILogger
    {
        /// <summary>
        /// A concurrent queue keeps entries in arrival order and accepts them from several threads.
        /// </summary>
        public readonly ConcurrentQueue<LogEntry> Entries = new ConcurrentQueue<LogEntry>();

        /// <summary>
        /// Every entry passes, so nothing is filtered out before Log.
        /// </summary>
        public bool ShouldLog(LogEntry entry) => true;

        public void Log(LogEntry entry) => Entries.Enqueue(entry);

        /// <summary>
        /// Only the entry is kept; the format and its arguments are dropped.
        /// </summary>
        public void LogFormat(LogEntry entry, string format, params object[] args) => Entries.Enqueue(entry);
    }

    internal class TestUser : IUserContext
    {
        /// <summary>
        /// Equal only to the same instance, so two TestUser objects count as different users.
        /// </summary>
        public bool IsEqual(IUserContext other) => ReferenceEquals(this, other);
    }

    /// <summary>The simulated HART device PT-301 (manufacturer 0x1A) and others, as a host's device information service answers.</summary>
    internal class DeviceInformation : IDeviceInformationService
    {
        private readonly Dictionary<SystemId, Tuple<IProtocol, uint>> devices = new Dictionary<SystemId, Tuple<IProtocol, uint>>();

        public DeviceInformation Add(SystemId systemId, IProtocol protocol, uint manufacturerId)
        {
            // Adding a known id replaces its entry instead of throwing; returning this lets the
            // registrations chain.
            devices[systemId] = Tuple.Create(protocol, manufacturerId);
            return this;
        }

        /// <summary>
        /// An unregistered id throws from the dictionary lookup; a registered one comes back with a
        /// default Status.
        /// </summary>
        public GetProtocolResult GetProtocol(SystemId systemId) =>
            new GetProtocolResult(new Velledex.CCS.Common.Status.Status(), devices[systemId].Item1);

        public GetDeviceTypeInformationResult GetDeviceTypeInformation(SystemId systemId) =>
            new GetDeviceTypeInformationResult(new Velledex.CCS.Common.Status.Status(), new DeviceTypeInformation(devices[systemId].Item2));
    }

    /// <summary>
    /// A device request as a write handler builds it on 135's request base: the values its reply
    /// carries are the references it can serve.
    /// </summary>
    internal class DeviceRequest : ConfigurationCommon::HandledRequest
    {
        private readonly List<IdedValueItemReferenceIdentifier> references;

        public DeviceRequest(RequestOperation operation, params IdedValueItemReferenceIdentifier[] references)
            : base(operation, null, null)
        {
            // ToList copies the array, so later changes to the caller's array are not seen.
            this.references = references.ToList();
        }

        public override string GetDescription() => $"{Operation} of {string.Join(",", references)}";

        public override IEnumerable<IdedValueItemReferenceIdentifier> GetReferences() => references;

        /// <summary>
        /// The dependent references are the same list as the served ones.
        /// </summary>
        public override IEnumerable<IdedValueItemReferenceIdentifier> GetDependentReferences() => references;

        /// <summary>
        /// Matching uses ValueAccessKeyEquals rather than instance equality.
        /// </summary>
        public override bool CanHandle(IdedValueItemReferenceIdentifier referenceIdentifier) =>
            references.Any(r => r.ValueAccessKeyEquals(referenceIdentifier));
    }

    /// <summary>Request contexts as the configuration factory makes them: 037's DeviceRequestContext.</summary>
    internal class DeviceRequestContextFactory : IRequestContextFactory
    {
        public IRequestContext CreateRequestContext(ConfigurationCommon::IReferenceRequestSource request, ResultPair asyncResultRefIdPair, CallHandleContext context) =>
            new DeviceRequestContext(request, asyncResultRefIdPair, context);
    }

    /// <summary>A thread pool that keeps the work queued to it (the test completes reads itself).</summary>
    internal class HeldWorkPool : IPrivateThreadPool2
    {
        public readonly List<WorkItemContext> Items = new List<WorkItemContext>();

        public bool QueueUserWorkItem(WorkItemContext item)
        {
            // Items are stored and never run; returning true reports them as queued.
            Items.Add(item);
            return true;
        }

        public void RecordEvent(SystemId sId, CallContext context, DateTime startTime, DateTime endTime, string operation)
        {
        }

        /// <summary>
        /// Always null: held work is reached through Items.
        /// </summary>
        public WorkItemContext Dequeue() => null;

        public string ThreadPoolName => "held";

        public uint MaxThreadPoolSize => 1;

        public void Dispose()
        {
        }
    }

    internal static class Items
    {
        // Item ids of the simulated HART device's description (stubs/native/EddWrapperXP/hart_device.desc).
        public static readonly IdedValueItemReferenceIdentifier Pressure = new IdedValueItemReferenceIdentifier(0x4014, ItemTypeEnum.Variable);
        public static readonly IdedValueItemReferenceIdentifier LoopCurrent = new IdedValueItemReferenceIdentifier(0x4015, ItemTypeEnum.Variable);
        public static readonly IdedValueItemReferenceIdentifier Tag = new IdedValueItemReferenceIdentifier(0x4016, ItemTypeEnum.Variable);
        public static readonly IdedValueItemReferenceIdentifier ConfigChangeCounter = new IdedValueItemReferenceIdentifier(0x400E, ItemTypeEnum.Variable);
    }
}
