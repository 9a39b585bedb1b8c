/*
 * Shared doubles for the renderer tests: a logger that keeps every entry, an event aggregator that
 * hands out one event object per type, and FakeNode, a node of the information model whose
 * attributes live in a dictionary. FakeNode serves reads, writes and subscriptions from that
 * dictionary and records every attribute write. It can also be set to throw on batch reads, as a
 * lost connection does; FakeParameterNode and FakeAction derive from it. Locks on Entries, the
 * events dictionary and Attributes keep these usable from the background tasks the view models
 * start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Events;
using Velledex.Utilities.Common.Interfaces;

namespace UidRendererCommon.Tests
{
    /// <summary>Keeps the log entries.</summary>
    internal sealed class ListLogger : ILogger
    {
        public List<LogEntry> Entries { get; } = new List<LogEntry>();

        /// <summary>
        /// Always true, so every entry reaches Log.
        /// </summary>
        public bool ShouldLog(LogEntry entry) => true;

        public void Log(LogEntry entry)
        {
            lock (Entries)
            {
                Entries.Add(entry);
            }
        }

        /// <summary>
        /// The format and its arguments are dropped and only the entry is kept, so tests count
        /// entries and do not check text.
        /// </summary>
        public void LogFormat(LogEntry entry, string format, params object[] args) => Log(entry);
    }

    /// <summary>One shared instance per event type, as the host's aggregator hands out.</summary>
    internal sealed class TestEventAggregator : IEventAggregator
    {
        /// <summary>
        /// Guarded by locking the dictionary itself in GetEvent.
        /// </summary>
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        /// <summary>
        /// On the first request for a type the event is created with its parameterless constructor;
        /// later requests return that same instance, so every publisher and subscriber of one type
        /// shares it.
        /// </summary>
        public TEventType GetEvent<TEventType>() where TEventType : EventBase
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var e))
                {
                    e = Activator.CreateInstance<TEventType>();
                    events.Add(typeof(TEventType), e);
                }

                return (TEventType)e;
            }
        }
    }

    /// <summary>A node of the information model holding its attributes.</summary>
    internal class FakeNode : IBaseNode
    {
        /// <summary>
        /// Incremented with Interlocked, so subscription ids stay distinct when several threads
        /// subscribe at once.
        /// </summary>
        private int nextSubscription;

        public FakeNode(string browseName)
        {
            BrowseName = browseName;
            // The path is the browse name under "/Device/"; for example, "Pressure" gives
            // "/Device/Pressure".
            BrowsePath = "/Device/" + browseName;
        }

        public Dictionary<string, object> Attributes { get; } = new Dictionary<string, object>();

        public List<AttributeValue> WrittenAttributes { get; } = new List<AttributeValue>();

        public IModelContext ModelContext => null;

        public NodeId NodeId => null;

        public string BrowsePath { get; }

        public string BrowseName { get; }

        public BaseObjectType TypeDefinition => null;

        /// <summary>
        /// A missing attribute gives a Bad result with no value instead of throwing.
        /// </summary>
        public SingleResult<AttributeValue> GetAttribute(string attributeName)
        {
            lock (Attributes)
            {
                return Attributes.TryGetValue(attributeName, out var value)
                    ? new SingleResult<AttributeValue>(new AttributeValue(attributeName, value))
                    : new SingleResult<AttributeValue>(null, CommonStatus.Bad);
            }
        }

        public IAsyncResult BeginGetAttribute(string attributeName, AsyncCallback callback, object state) => throw new NotSupportedException();

        public SingleResult<AttributeValue> EndGetAttribute(IAsyncResult ar) => throw new NotSupportedException();

        /// <summary>
        /// The path is ignored; the lookup is by attribute name alone.
        /// </summary>
        public SingleResult<AttributeValue> GetAttribute(string attributeName, string path) => GetAttribute(attributeName);

        /// <summary>
        /// Reads every attribute set at the time of the call.
        /// </summary>
        public ResultList<AttributeValue> GetAllAttributes() => GetAttributes(Attributes.Keys.ToList());

        /// <summary>What reading the attributes throws, as a lost connection does (null: they are read).</summary>
        public Exception ReadFailure { get; set; }

        /// <summary>
        /// Throws ReadFailure when it is set; otherwise reads the names one by one and leaves out
        /// any that are missing, so the result can be shorter than the list asked for.
        /// </summary>
        public ResultList<AttributeValue> GetAttributes(IEnumerable<string> attributeNameList)
        {
            if (ReadFailure != null)
            {
                throw ReadFailure;
            }

            var result = new ResultList<AttributeValue>();
            foreach (var name in attributeNameList)
            {
                var single = GetAttribute(name);
                if (single.Status.IsSuccessful)
                {
                    result.AddSingleResult(single);
                }
            }

            return result;
        }

        /// <summary>
        /// Records the write and stores the value, replacing any earlier one, and answers with the
        /// attribute name.
        /// </summary>
        public SingleResult<string> SetAttribute(AttributeValue attributeValue)
        {
            lock (Attributes)
            {
                WrittenAttributes.Add(attributeValue);
                Attributes[attributeValue.Name] = attributeValue.Value;
            }

            return new SingleResult<string>(attributeValue.Name);
        }

        public SingleResult<SubscriptionId> Subscribe(string attributeName, IPublishing<PublishResult, SubscriptionGoneResult> callback, object state)
        {
            // Each call gets a new id, "sub1", "sub2" and so on, tied to the node's browse name;
            // the callback is not kept, so nothing is ever published through it.
            return new SingleResult<SubscriptionId>(new SubscriptionId("sub" + Interlocked.Increment(ref nextSubscription), new SystemId(BrowseName)));
        }

        /// <summary>
        /// Always succeeds and echoes the id back.
        /// </summary>
        public SingleResult<string> Unsubscribe(SubscriptionId subscriptionId) => new SingleResult<string>(subscriptionId.SubId);

        public IAsyncResult BeginInitialize(AsyncCallback callback, object state) => throw new NotSupportedException();

        /// <summary>
        /// Always reports success; BeginInitialize itself throws.
        /// </summary>
        public bool EndInitialize(IAsyncResult ar) => true;
    }
}
