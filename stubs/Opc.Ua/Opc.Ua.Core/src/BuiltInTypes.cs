// Stand-in for the OPC UA .NET SDK (Opc.Ua.Core): node ids, names, variants, data values and the id constants.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Opc.Ua
{
    /// <summary>A node identifier: a namespace index and a numeric or string identifier.</summary>
    public class NodeId : IEquatable<NodeId>
    {
        /// <summary>The null node id (ns=0;i=0).</summary>
        public static readonly NodeId Null = new NodeId(0u);

        public NodeId() : this(0u) { }

        public NodeId(uint value) : this(value, 0) { }

        public NodeId(uint value, ushort namespaceIndex)
        {
            Identifier = value;
            NamespaceIndex = namespaceIndex;
        }

        public NodeId(string value, ushort namespaceIndex)
        {
            Identifier = value;
            NamespaceIndex = namespaceIndex;
        }

        /// <summary>
        /// Only uint and string identifiers are made here. The SDK's NodeId also holds Guid and
        /// opaque byte-array identifiers, which Parse below does not accept either.
        /// </summary>
        public object Identifier { get; private set; }
        public ushort NamespaceIndex { get; private set; }
        public bool IsNumeric { get { return Identifier is uint; } }

        /// <summary>Parses "i=85", "ns=2;i=7010" or "ns=2;s=name".</summary>
        public static NodeId Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            ushort ns = 0;
            string rest = text;
            if (rest.StartsWith("ns=", StringComparison.Ordinal))
            {
                int semi = rest.IndexOf(';');
                ns = ushort.Parse(rest.Substring(3, semi - 3), CultureInfo.InvariantCulture);
                rest = rest.Substring(semi + 1);
            }
            if (rest.StartsWith("i=", StringComparison.Ordinal))
            {
                return new NodeId(uint.Parse(rest.Substring(2), CultureInfo.InvariantCulture), ns);
            }
            if (rest.StartsWith("s=", StringComparison.Ordinal))
            {
                return new NodeId(rest.Substring(2), ns);
            }
            throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Invalid node id: " + text);
        }


        public static bool operator ==(NodeId a, NodeId b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.Equals(b);
        }

        public static bool operator !=(NodeId a, NodeId b) { return !(a == b); }

        public bool Equals(NodeId other)
        {
            return !ReferenceEquals(other, null) && other.NamespaceIndex == NamespaceIndex && Equals(other.Identifier, Identifier);
        }

        public override bool Equals(object obj) { return Equals(obj as NodeId); }
        public override int GetHashCode() { return NamespaceIndex.GetHashCode() ^ (Identifier != null ? Identifier.GetHashCode() : 0); }

        public override string ToString()
        {
            string id = (Identifier is uint ? "i=" : "s=") + Convert.ToString(Identifier, CultureInfo.InvariantCulture);
            return NamespaceIndex == 0 ? id : "ns=" + NamespaceIndex.ToString(CultureInfo.InvariantCulture) + ";" + id;
        }
    }

    /// <summary>A node id that may point outside the local server; here it wraps a local node id.</summary>
    public class ExpandedNodeId : IEquatable<ExpandedNodeId>
    {
        public ExpandedNodeId(NodeId nodeId) { InnerNodeId = nodeId; }

        public ExpandedNodeId(uint value) : this(new NodeId(value)) { }

        public ExpandedNodeId(ExpandedNodeId value) : this(value != null ? value.InnerNodeId : null) { }

        /// <summary>The null expanded node id.</summary>
        public static readonly ExpandedNodeId Null = new ExpandedNodeId((NodeId)null);

        public NodeId InnerNodeId { get; private set; }

        public ushort NamespaceIndex { get { return InnerNodeId != null ? InnerNodeId.NamespaceIndex : (ushort)0; } }

        public static implicit operator ExpandedNodeId(NodeId nodeId) { return nodeId == null ? null : new ExpandedNodeId(nodeId); }

        public static explicit operator NodeId(ExpandedNodeId nodeId) { return nodeId != null ? nodeId.InnerNodeId : null; }

        /// <summary>
        /// The namespace table is ignored here. The SDK uses it to turn a namespace URI into an
        /// index, a case that cannot arise in this stub, which keeps no URI or server index.
        /// </summary>
        public static NodeId ToNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceTable) { return nodeId != null ? nodeId.InnerNodeId : null; }

        public static bool operator ==(ExpandedNodeId a, ExpandedNodeId b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(ExpandedNodeId a, ExpandedNodeId b) { return !(a == b); }

        public bool Equals(ExpandedNodeId other) { return !ReferenceEquals(other, null) && InnerNodeId == other.InnerNodeId; }
        public override bool Equals(object obj) { return Equals(obj as ExpandedNodeId); }
        public override int GetHashCode() { return InnerNodeId != null ? InnerNodeId.GetHashCode() : 0; }
        public override string ToString() { return InnerNodeId != null ? InnerNodeId.ToString() : string.Empty; }
    }

    /// <summary>A browse name: a name in a namespace.</summary>
    public class QualifiedName : IEquatable<QualifiedName>
    {
        public QualifiedName(string name) : this(name, 0) { }

        public QualifiedName(string name, ushort namespaceIndex)
        {
            Name = name;
            NamespaceIndex = namespaceIndex;
        }

        public string Name { get; private set; }
        public ushort NamespaceIndex { get; private set; }

        /// <summary>Parses "2:Name" or "Name".</summary>
        public static QualifiedName Parse(string text)
        {
            int colon = text.IndexOf(':');
            ushort ns;
            if (colon > 0 && ushort.TryParse(text.Substring(0, colon), NumberStyles.None, CultureInfo.InvariantCulture, out ns))
            {
                return new QualifiedName(text.Substring(colon + 1), ns);
            }
            return new QualifiedName(text, 0);
        }

        public static bool operator ==(QualifiedName a, QualifiedName b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(QualifiedName a, QualifiedName b) { return !(a == b); }

        public bool Equals(QualifiedName other) { return !ReferenceEquals(other, null) && other.Name == Name && other.NamespaceIndex == NamespaceIndex; }
        public override bool Equals(object obj) { return Equals(obj as QualifiedName); }
        public override int GetHashCode() { return (Name ?? string.Empty).GetHashCode() ^ NamespaceIndex; }
        public override string ToString() { return NamespaceIndex == 0 ? Name : NamespaceIndex + ":" + Name; }
    }

    /// <summary>A value of any type.</summary>
    public struct Variant
    {
        public Variant(object value)
        {
            // A variant handed in as an object is unwrapped, so the value is never a nested variant.
            Value = value is Variant ? ((Variant)value).Value : value;
        }

        public object Value { get; set; }

        /// <summary>
        /// Only these implicit conversions exist here, while the SDK defines one for every built-in
        /// type. For example, a long or a double must go through new Variant(object).
        /// </summary>
        public static implicit operator Variant(byte[] value) { return new Variant(value); }
        public static implicit operator Variant(bool value) { return new Variant(value); }
        public static implicit operator Variant(byte value) { return new Variant(value); }
        public static implicit operator Variant(ushort value) { return new Variant(value); }
        public static implicit operator Variant(int value) { return new Variant(value); }
        public static implicit operator Variant(uint value) { return new Variant(value); }
        public static implicit operator Variant(string value) { return new Variant(value); }

        public override string ToString()
        {
            if (Value == null) return string.Empty;
            if (Value is XmlElement) return ((XmlElement)Value).OuterXml;
            if (Value is Array && !(Value is byte[]))
            {
                return "{" + string.Join("|", ((Array)Value).Cast<object>().Select(o => Convert.ToString(o, CultureInfo.InvariantCulture))) + "}";
            }
            if (Value is byte[]) return BitConverter.ToString((byte[])Value);
            return Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A value with its status and time stamps.</summary>
    public class DataValue
    {

        public DataValue(StatusCode statusCode) { StatusCode = statusCode; }

        public DataValue(object value, StatusCode statusCode, DateTime sourceTimestamp)
        {
            Value = value;
            StatusCode = statusCode;
            SourceTimestamp = sourceTimestamp;
            // ServerTimestamp is set to the current time here, whereas the SDK's three-argument
            // DataValue constructor leaves it unset.
            ServerTimestamp = DateTime.UtcNow;
        }

        private object m_value;

        public object Value
        {
            get { return m_value; }
            set { m_value = value is Variant ? ((Variant)value).Value : value; }
        }

        /// <summary>The value as a variant.</summary>
        public Variant WrappedValue { get { return new Variant(m_value); } }

        public StatusCode StatusCode { get; set; }
        public DateTime SourceTimestamp { get; set; }
        public DateTime ServerTimestamp { get; set; }

        public override string ToString() { return new Variant(m_value).ToString(); }
    }

    /// <summary>An encoded structure; Body holds the structure or its bytes.</summary>
    public class ExtensionObject
    {

        public ExtensionObject(object body) { Body = body; }

        public ExtensionObject(ExpandedNodeId typeId, object body)
        {
            TypeId = typeId;
            Body = body;
        }

        public ExpandedNodeId TypeId { get; set; }
        public object Body { get; set; }
    }

    /// <summary>Describes a method argument.</summary>
    public class Argument
    {
        private object m_value;

        public string Name { get; set; }
        public NodeId DataType { get; set; }
        public int ValueRank { get; set; }
        public LocalizedText Description { get; set; }

        public object Value
        {
            get { return m_value; }
            set { m_value = value is Variant ? ((Variant)value).Value : value; }
        }

        public override string ToString() { return Name + "=" + new Variant(m_value); }
    }

    /// <summary>Diagnostics for a result.</summary>
    public class DiagnosticInfo
    {
        public StatusCode InnerStatusCode { get; set; }
    }

    /// <summary>A numeric range for array values ("1:3").</summary>
    public struct NumericRange
    {
        public NumericRange(int begin, int end)
        {
            Begin = begin;
            End = end;
        }

        public int Begin { get; private set; }
        public int End { get; private set; }
        public static NumericRange Empty { get { return new NumericRange(-1, -1); } }
        public bool IsEmpty { get { return Begin < 0; } }

        public static NumericRange Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return Empty;
            // Only one dimension is parsed. A multi-dimensional range such as "1:2,0:3", which the
            // SDK accepts, fails here: parts[1] is "2,0", which does not parse as an int, so
            // BadIndexRangeInvalid is thrown.
            string[] parts = text.Split(':');
            int begin, end;
            if (!int.TryParse(parts[0], out begin) || begin < 0 || (parts.Length > 1 && (!int.TryParse(parts[1], out end) || end <= begin)))
            {
                throw new ServiceResultException(StatusCodes.BadIndexRangeInvalid, "Invalid index range: " + text);
            }
            return new NumericRange(begin, parts.Length > 1 ? int.Parse(parts[1]) : begin);
        }
    }

    /// <summary>The table of namespace URIs known to a server; the index of a URI is its namespace index.</summary>
    public class NamespaceTable
    {
        private readonly List<string> m_uris = new List<string>();
        private readonly object m_lock = new object();

        public NamespaceTable() { m_uris.Add(Namespaces.OpcUa); }

        /// <summary>A table of the given URIs, in their order (the first is namespace 0).</summary>
        public NamespaceTable(IEnumerable<string> uris) { m_uris.AddRange(uris); }

        public string[] ToArray() { lock (m_lock) return m_uris.ToArray(); }

        /// <summary>Returns the index of a URI, or -1 if it is unknown.</summary>
        public int GetIndex(string uri) { lock (m_lock) return m_uris.IndexOf(uri); }

        public ushort GetIndexOrAppend(string uri)
        {
            lock (m_lock)
            {
                int index = m_uris.IndexOf(uri);
                if (index < 0)
                {
                    m_uris.Add(uri);
                    index = m_uris.Count - 1;
                }
                return (ushort)index;
            }
        }
    }

    public class VariantCollection : List<Variant>
    {
        public VariantCollection() { }
        public VariantCollection(IEnumerable<Variant> items) : base(items) { }
    }

    public class StatusCodeCollection : List<StatusCode> { }
    public class DiagnosticInfoCollection : List<DiagnosticInfo> { }
    public class StringCollection : List<string> { }
    public class UInt32Collection : List<uint> { }
    public class DataValueCollection : List<DataValue> { }

    /// <summary>Attribute ids.</summary>
    public static class Attributes
    {
        public const uint NodeId = 1;
        public const uint NodeClass = 2;
        public const uint BrowseName = 3;
        public const uint DisplayName = 4;
        public const uint Value = 13;
        public const uint DataType = 14;
        public const uint ValueRank = 15;
    }

    /// <summary>Value ranks.</summary>
    public static class ValueRanks
    {
        public const int Scalar = -1;
    }

    /// <summary>Namespace URIs of the OPC UA specification.</summary>
    public static class Namespaces
    {
        public const string OpcUa = "http://opcfoundation.org/UA/";
        public const string OpcUaXsd = "http://opcfoundation.org/UA/2008/02/Types.xsd";
        public const string OpcUaConfig = "http://opcfoundation.org/UA/SDK/Configuration.xsd";
    }

    /// <summary>Built-in data type ids (namespace 0).</summary>
    public static class DataTypeIds
    {
        public static readonly NodeId Int32 = new NodeId(6u);
        public static readonly NodeId ByteString = new NodeId(15u);
        public static readonly NodeId XmlElement = new NodeId(16u);
    }

    /// <summary>Reference type ids (namespace 0).</summary>
    public static class ReferenceTypeIds
    {
        public static readonly NodeId HierarchicalReferences = new NodeId(33u);
        public static readonly NodeId Organizes = new NodeId(35u);
        public static readonly NodeId HasModellingRule = new NodeId(37u);
        public static readonly NodeId HasTypeDefinition = new NodeId(40u);
        public static readonly NodeId HasComponent = new NodeId(47u);
    }

    /// <summary>Object ids (namespace 0).</summary>
    public static class ObjectIds
    {
        public static readonly NodeId RootFolder = new NodeId(84u);
        public static readonly NodeId ObjectsFolder = new NodeId(85u);
    }

    /// <summary>Variable ids (namespace 0) of the Server object.</summary>
    public static class VariableIds
    {
        public static readonly NodeId Server_NamespaceArray = new NodeId(2255u);
        public static readonly NodeId Server_ServerStatus_State = new NodeId(2259u);
    }

    /// <summary>Object type ids (namespace 0).</summary>
    public static class ObjectTypeIds
    {
        public static readonly NodeId BaseObjectType = new NodeId(58u);
        public static readonly NodeId FolderType = new NodeId(61u);
    }

    /// <summary>Variable type ids (namespace 0).</summary>
    public static class VariableTypeIds
    {
        public static readonly NodeId BaseDataVariableType = new NodeId(63u);
    }

    /// <summary>Method ids (namespace 0) of the alarm shelving state machine.</summary>
    public static class MethodIds
    {
        public static readonly NodeId ShelvedStateMachineType_TimedShelve = new NodeId(2949u);
        public static readonly NodeId ShelvedStateMachineType_Unshelve = new NodeId(2947u);
        public static readonly NodeId ShelvedStateMachineType_OneShotShelve = new NodeId(2948u);
    }

    /// <summary>Node classes.</summary>
    public enum NodeClass
    {
        /// <summary>
        /// The SDK enum also defines View (128), which this stub lacks.
        /// </summary>
        Unspecified = 0,
        Object = 1,
        Variable = 2,
        Method = 4,
        ObjectType = 8,
        VariableType = 16,
        ReferenceType = 32,
        DataType = 64
    }

    /// <summary>The states of a server.</summary>
    public enum ServerState
    {
        Running = 0,
        Failed = 1,
        NoConfiguration = 2,
        Suspended = 3,
        Shutdown = 4,
        Test = 5,
        CommunicationFault = 6,
        Unknown = 7
    }

    /// <summary>The kinds of application.</summary>
    public enum ApplicationType
    {
        /// <summary>
        /// The SDK enum also has DiscoveryServer (3), which this stub lacks, so
        /// ApplicationConfiguration.Load's ParseEnum throws on a file that names it.
        /// </summary>
        Server = 0,
        Client = 1,
        ClientAndServer = 2
    }

    /// <summary>Which time stamps a read returns.</summary>
    public enum TimestampsToReturn
    {
        /// <summary>
        /// Only Both is defined here; the SDK enum also has Source (0), Server (1) and Neither (3).
        /// </summary>
        Both = 2
    }

    /// <summary>The status of a server.</summary>
    public class ServerStatusDataType
    {
        /// <summary>
        /// The SDK's ServerStatusDataType also carries the start time, current time and build info;
        /// this stub keeps only these three fields.
        /// </summary>
        public ServerState State { get; set; }
        public uint SecondsTillShutdown { get; set; }
        public LocalizedText ShutdownReason { get; set; }
    }
}
