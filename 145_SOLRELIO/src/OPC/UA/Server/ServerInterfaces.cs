using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.Ua.Server
{
    #region Delegates
    /// <summary>
    /// Creates a calculator for an aggregate.
    /// </summary>
    public delegate IAggregateCalculator AggregatorFactory(
        NodeId aggregateId,
        DateTime startTime,
        DateTime endTime,
        double processingInterval,
        bool stepped,
        AggregateConfiguration configuration);

    /// <summary>
    /// Called when an alarm of the underlying system changes.
    /// </summary>
    public delegate void AlarmChangedEventHandler(UnderlyingSystemAlarm alarm);

    /// <summary>
    /// Called when an alarm is raised or cleared.
    /// </summary>
    public delegate void AlarmRaisedEventHandler(ActiveAlarm activeAlarm, bool isActive);

    /// <summary>
    /// Called to read the value of a source.
    /// </summary>
    public delegate DataValue DataValueReadEventHandler(string sourceId);
    #endregion

    #region IAggregateCalculator Interface
    /// <summary>
    /// Calculates the processed values of an aggregate.
    /// </summary>
    public interface IAggregateCalculator
    {
        /// <summary>
        /// The aggregate identifier.
        /// </summary>
        NodeId AggregateId { get; }

        /// <summary>
        /// Queues a raw value for processing.
        /// </summary>
        bool QueueRawValue(DataValue value);

        /// <summary>
        /// Returns the next processed value.
        /// </summary>
        DataValue GetProcessedValue(bool returnPartial);

        /// <summary>
        /// Returns true if the end time has passed.
        /// </summary>
        bool HasEndTimePassed(DateTime currentTime);
    }
    #endregion

    #region IMonitoredItem Interface
    /// <summary>
    /// The common members of a monitored item.
    /// </summary>
    public interface IMonitoredItem
    {
        /// <summary>
        /// The node manager that owns the item.
        /// </summary>
        INodeManager NodeManager { get; }

        /// <summary>
        /// The session that owns the item.
        /// </summary>
        Session Session { get; }

        /// <summary>
        /// The identifier of the item.
        /// </summary>
        uint Id { get; }

        /// <summary>
        /// The identifier of the subscription that owns the item.
        /// </summary>
        uint SubscriptionId { get; }

        /// <summary>
        /// The handle assigned by the client.
        /// </summary>
        uint ClientHandle { get; }

        /// <summary>
        /// The callback of the subscription.
        /// </summary>
        ISubscription SubscriptionCallback { get; set; }

        /// <summary>
        /// The handle assigned by the node manager.
        /// </summary>
        object ManagerHandle { get; }

        /// <summary>
        /// The type of the monitored item.
        /// </summary>
        int MonitoredItemType { get; }

        /// <summary>
        /// Whether the item has notifications ready to publish.
        /// </summary>
        bool IsReadyToPublish { get; }

        /// <summary>
        /// Whether the item is ready to trigger linked items.
        /// </summary>
        bool IsReadyToTrigger { get; set; }

        /// <summary>
        /// Returns the result of the create request.
        /// </summary>
        ServiceResult GetCreateResult(out MonitoredItemCreateResult result);

        /// <summary>
        /// Returns the result of the modify request.
        /// </summary>
        ServiceResult GetModifyResult(out MonitoredItemModifyResult result);

        /// <summary>
        /// The monitoring mode.
        /// </summary>
        MonitoringMode MonitoringMode { get; }

        /// <summary>
        /// The sampling interval.
        /// </summary>
        double SamplingInterval { get; }
    }
    #endregion

    #region IDataChangeMonitoredItem Interface
    /// <summary>
    /// A monitored item that reports data changes.
    /// </summary>
    public interface IDataChangeMonitoredItem : IMonitoredItem
    {
        /// <summary>
        /// Queues a new value.
        /// </summary>
        void QueueValue(DataValue value, ServiceResult error);

        /// <summary>
        /// The filter used for the data changes.
        /// </summary>
        DataChangeFilter DataChangeFilter { get; }

        /// <summary>
        /// Publishes the queued notifications.
        /// </summary>
        bool Publish(OperationContext context, Queue<MonitoredItemNotification> notifications, Queue<DiagnosticInfo> diagnostics);
    }

    /// <summary>
    /// A monitored item that reports data changes of an attribute.
    /// </summary>
    public interface IDataChangeMonitoredItem2 : IDataChangeMonitoredItem
    {
        /// <summary>
        /// The attribute being monitored.
        /// </summary>
        uint AttributeId { get; }

        /// <summary>
        /// Queues a new value and optionally ignores the filters.
        /// </summary>
        void QueueValue(DataValue value, ServiceResult error, bool ignoreFilters);
    }
    #endregion

    #region IEventMonitoredItem Interface
    /// <summary>
    /// A monitored item that reports events.
    /// </summary>
    public interface IEventMonitoredItem : IMonitoredItem
    {
        /// <summary>
        /// Whether the item monitors all events.
        /// </summary>
        bool MonitoringAllEvents { get; }

        /// <summary>
        /// Queues a new event.
        /// </summary>
        void QueueEvent(IFilterTarget instance);

        /// <summary>
        /// The filter used for the events.
        /// </summary>
        EventFilter EventFilter { get; }

        /// <summary>
        /// Publishes the queued events.
        /// </summary>
        bool Publish(OperationContext context, Queue<EventFieldList> notifications);

        /// <summary>
        /// Modifies the attributes of the item.
        /// </summary>
        ServiceResult ModifyAttributes(
            DiagnosticsMasks diagnosticsMasks,
            TimestampsToReturn timestampsToReturn,
            uint clientHandle,
            MonitoringFilter originalFilter,
            MonitoringFilter filterToUse,
            Range range,
            double samplingInterval,
            uint queueSize,
            bool discardOldest);

        /// <summary>
        /// Changes the monitoring mode.
        /// </summary>
        void SetMonitoringMode(MonitoringMode monitoringMode);
    }
    #endregion
}
