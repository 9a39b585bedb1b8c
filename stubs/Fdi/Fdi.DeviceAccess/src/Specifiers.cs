// Stand-in for the FDI device access specifiers and results (FDI host libraries, namespace
// Fdi.DeviceAccess): data classes holding what a UIP asks for and what the host answers.
using System;
using Fdi.DataTypes;

namespace Fdi.DeviceAccess
{
    /// <summary>A node by its path, in the online or offline copy of the device.</summary>
    public class NodeSpecifier
    {
        public NodeSpecifier(string nodePath, bool useOnline)
        {
            NodePath = nodePath;
            UseOnline = useOnline;
        }

        public string NodePath { get; }

        public bool UseOnline { get; }
    }

    /// <summary>The first and last index of an array range.</summary>
    public class IndexRange
    {
        public IndexRange(uint startIndex, uint endIndex)
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        public uint StartIndex { get; }

        public uint EndIndex { get; }
    }

    /// <summary>Extra error details of a failed service.</summary>
    public class InnerErrorInfo
    {
        public InnerErrorInfo(LocalizedText errorText)
        {
            ErrorText = errorText;
        }

        public LocalizedText ErrorText { get; }
    }

    public class ReadSpecifier
    {
        public ReadSpecifier(NodeSpecifier node, AttributeType attribute)
        {
            Node = node;
            Attribute = attribute;
        }

        public NodeSpecifier Node { get; }

        public AttributeType Attribute { get; }
    }

    public class ReadResult
    {
        public ReadResult(StatusCode statusCode, DataValue value)
        {
            StatusCode = statusCode;
            Value = value;
        }

        public StatusCode StatusCode { get; set; }

        public DataValue Value { get; set; }

        public InnerErrorInfo InnerErrorInfo { get; set; }
    }

    public class WriteSpecifier
    {
        public WriteSpecifier(NodeSpecifier node, DataValue value)
        {
            Node = node;
            Value = value;
        }

        public NodeSpecifier Node { get; }

        public DataValue Value { get; }
    }

    public class WriteResult
    {
        public WriteResult(StatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public StatusCode StatusCode { get; set; }

        public InnerErrorInfo InnerErrorInfo { get; set; }
    }

    /// <summary>A child node found by a browse: its path, name and label.</summary>
    public class BrowseResult
    {
        public BrowseResult(string nodePath, string name, string label)
        {
            NodePath = nodePath;
            Name = name;
            Label = label;
        }

        public string NodePath { get; }

        public string Name { get; }

        public string Label { get; }
    }

    /// <summary>A subscription made by a UIP, with the update rate it asked for.</summary>
    public class SubscriptionId : IEquatable<SubscriptionId>
    {
        private readonly Guid _id = Guid.NewGuid();

        public SubscriptionId(uint requestedUpdateRate)
        {
            RequestedUpdateRate = requestedUpdateRate;
            RevisedUpdateRate = requestedUpdateRate;
        }

        public uint RequestedUpdateRate { get; }

        /// <summary>The update rate the host grants; the requested one unless the host revises it.</summary>
        public uint RevisedUpdateRate { get; set; }

        public bool Equals(SubscriptionId other) => other != null && other._id == _id;

        public override bool Equals(object obj) => Equals(obj as SubscriptionId);

        public override int GetHashCode() => _id.GetHashCode();

        public static bool operator ==(SubscriptionId a, SubscriptionId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);

        public static bool operator !=(SubscriptionId a, SubscriptionId b) => !(a == b);

        public string ToFullString() => _id + " (" + RequestedUpdateRate + " ms)";

        public override string ToString() => _id.ToString();
    }

    /// <summary>An item of a subscription.</summary>
    public class MonitoredItemId : IEquatable<MonitoredItemId>
    {
        private readonly Guid _id = Guid.NewGuid();

        public bool Equals(MonitoredItemId other) => other != null && other._id == _id;

        public override bool Equals(object obj) => Equals(obj as MonitoredItemId);

        public override int GetHashCode() => _id.GetHashCode();

        public static bool operator ==(MonitoredItemId a, MonitoredItemId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);

        public static bool operator !=(MonitoredItemId a, MonitoredItemId b) => !(a == b);

        public string ToFullString() => _id.ToString();

        public override string ToString() => _id.ToString();
    }

    /// <summary>What to watch: a node's attribute, a range of it, the UIP's handle and the sampling interval.</summary>
    public class MonitoredItemSpecifier
    {
        public MonitoredItemSpecifier(NodeSpecifier node, AttributeType attribute, uint clientHandle, uint samplingInterval)
            : this(node, attribute, null, clientHandle, samplingInterval)
        {
        }

        public MonitoredItemSpecifier(NodeSpecifier node, AttributeType attribute, IndexRange range, uint clientHandle, uint samplingInterval)
        {
            Node = node;
            Attribute = attribute;
            Range = range;
            ClientHandle = clientHandle;
            SamplingInterval = samplingInterval;
        }

        public NodeSpecifier Node { get; }

        public AttributeType Attribute { get; }

        public IndexRange Range { get; }

        public uint ClientHandle { get; }

        public uint SamplingInterval { get; }
    }

    public class SubscribeResult
    {
        public SubscribeResult(StatusCode resultCode, MonitoredItemId monitoredItemId, uint revisedSamplingInterval)
        {
            ResultCode = resultCode;
            MonitoredItemId = monitoredItemId;
            RevisedSamplingInterval = revisedSamplingInterval;
        }

        public StatusCode ResultCode { get; set; }

        public MonitoredItemId MonitoredItemId { get; set; }

        public uint RevisedSamplingInterval { get; set; }

        public InnerErrorInfo InnerErrorInfo { get; set; }
    }

    public class UnsubscribeResult
    {
        public UnsubscribeResult(StatusCode resultCode)
        {
            ResultCode = resultCode;
        }

        public StatusCode ResultCode { get; }
    }

    /// <summary>A changed value sent to a UIP's data change callback.</summary>
    public class ChangeNotificationData
    {
        public ChangeNotificationData(DataValue value, StatusCode statusCode, DateTime sourceTimestamp, DateTime serverTimestamp, uint clientHandle, InnerErrorInfo innerErrorInfo)
        {
            Value = value;
            StatusCode = statusCode;
            SourceTimestamp = sourceTimestamp;
            ServerTimestamp = serverTimestamp;
            ClientHandle = clientHandle;
            InnerErrorInfo = innerErrorInfo;
        }

        public DataValue Value { get; }

        public StatusCode StatusCode { get; }

        public DateTime SourceTimestamp { get; }

        public DateTime ServerTimestamp { get; }

        public uint ClientHandle { get; }

        public InnerErrorInfo InnerErrorInfo { get; }
    }

    /// <summary>Called with the changed values of a subscription.</summary>
    public delegate void DataChangeCallback(SubscriptionId subscriptionId, FdiList<ChangeNotificationData> values);
}
