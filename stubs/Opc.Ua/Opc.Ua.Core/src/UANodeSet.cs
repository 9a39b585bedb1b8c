// Stand-in for the OPC UA .NET SDK (Opc.Ua.Core, namespace Opc.Ua.Export): reads a UANodeSet XML file and
// turns its nodes into node states.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Opc.Ua.Export
{
    /// <summary>A node set in the UANodeSet XML format (namespace URIs, aliases, nodes and their references).</summary>
    public class UANodeSet
    {
        private XmlElement m_root;
        private readonly Dictionary<string, string> m_aliases = new Dictionary<string, string>();

        /// <summary>The namespace URIs of the set; index 0 here is "ns=1" in the file.</summary>
        public string[] NamespaceUris { get; set; }

        public static UANodeSet Read(Stream stream)
        {
            // This stub loads the file with XmlDocument and keeps only the namespace URIs and
            // aliases; the SDK deserializes the whole set into typed classes with XmlSerializer.
            var document = new XmlDocument();
            document.Load(stream);
            var nodeSet = new UANodeSet { m_root = document.DocumentElement };
            XmlElement uris = Child(nodeSet.m_root, "NamespaceUris");
            nodeSet.NamespaceUris = uris != null ? uris.ChildNodes.OfType<XmlElement>().Select(e => e.InnerText.Trim()).ToArray() : new string[0];
            XmlElement aliases = Child(nodeSet.m_root, "Aliases");
            if (aliases != null)
            {
                foreach (XmlElement alias in aliases.ChildNodes.OfType<XmlElement>())
                {
                    nodeSet.m_aliases[alias.GetAttribute("Alias")] = alias.InnerText.Trim();
                }
            }
            return nodeSet;
        }

        /// <summary>Creates a node state for every node of the set and adds it to the collection.</summary>
        public void Import(ISystemContext context, NodeStateCollection nodes)
        {
            foreach (XmlElement element in m_root.ChildNodes.OfType<XmlElement>())
            {
                NodeState node = Create(element);
                if (node == null) continue;
                node.NodeId = ToNodeId(context, element.GetAttribute("NodeId"));
                QualifiedName browseName = QualifiedName.Parse(element.GetAttribute("BrowseName"));
                node.BrowseName = new QualifiedName(browseName.Name, MapIndex(context, browseName.NamespaceIndex));
                XmlElement displayName = Child(element, "DisplayName");
                node.DisplayName = new LocalizedText(displayName != null ? displayName.InnerText.Trim() : browseName.Name);
                XmlElement description = Child(element, "Description");
                if (description != null) node.Description = new LocalizedText(description.InnerText.Trim());

                BaseVariableState variable = node as BaseVariableState;
                // The Value elements of variables are not read here, so imported variables start
                // without a value; the SDK's Import decodes them.
                if (variable != null)
                {
                    variable.DataType = NodeId.Parse(Resolve(element.GetAttribute("DataType")));
                    int valueRank;
                    variable.ValueRank = int.TryParse(element.GetAttribute("ValueRank"), out valueRank) ? valueRank : ValueRanks.Scalar;
                    byte accessLevel;
                    variable.AccessLevel = byte.TryParse(element.GetAttribute("AccessLevel"), out accessLevel) ? accessLevel : AccessLevels.CurrentRead;
                }

                XmlElement references = Child(element, "References");
                if (references != null)
                {
                    foreach (XmlElement reference in references.ChildNodes.OfType<XmlElement>())
                    {
                        NodeId referenceType = NodeId.Parse(Resolve(reference.GetAttribute("ReferenceType")));
                        bool isInverse = string.Equals(reference.GetAttribute("IsForward"), "false", StringComparison.OrdinalIgnoreCase);
                        NodeId target = ToNodeId(context, reference.InnerText.Trim());
                        node.AddReference(referenceType, isInverse, target);

                        BaseInstanceState instance = node as BaseInstanceState;
                        if (instance == null) continue;
                        if (!isInverse && referenceType == ReferenceTypeIds.HasTypeDefinition) instance.TypeDefinitionId = target;
                        if (!isInverse && referenceType == ReferenceTypeIds.HasModellingRule) instance.ModellingRuleId = target;
                        if (isInverse && target == ToNodeId(context, element.GetAttribute("ParentNodeId"))) instance.ReferenceTypeId = referenceType;
                    }
                }
                nodes.Add(node);
            }
        }

        private static NodeState Create(XmlElement element)
        {
            switch (element.LocalName)
            {
                case "UAObject": return new BaseObjectState(null);
                case "UAVariable": return new BaseVariableState(null);
                case "UAMethod": return new MethodState(null);
                case "UAObjectType": return new BaseTypeState(NodeClass.ObjectType);
                case "UAVariableType": return new BaseTypeState(NodeClass.VariableType);
                case "UADataType": return new BaseTypeState(NodeClass.DataType);
                case "UAReferenceType": return new BaseTypeState(NodeClass.ReferenceType);
                // UAView elements fall through to here and are skipped, whereas the SDK imports
                // them as view nodes.
                default: return null;
            }
        }

        private string Resolve(string name)
        {
            string value;
            return name != null && m_aliases.TryGetValue(name, out value) ? value : name;
        }

        /// <summary>Maps a node id of the file ("ns=1;i=5") to the server's namespace table.</summary>
        private NodeId ToNodeId(ISystemContext context, string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            NodeId nodeId = NodeId.Parse(Resolve(text));
            ushort index = MapIndex(context, nodeId.NamespaceIndex);
            return nodeId.IsNumeric ? new NodeId((uint)nodeId.Identifier, index) : new NodeId((string)nodeId.Identifier, index);
        }

        private ushort MapIndex(ISystemContext context, ushort fileIndex)
        {
            if (fileIndex == 0) return 0;
            if (fileIndex > NamespaceUris.Length)
            {
                throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "The node set has no namespace " + fileIndex);
            }
            return context.NamespaceUris.GetIndexOrAppend(NamespaceUris[fileIndex - 1]);
        }

        private static XmlElement Child(XmlElement parent, string name)
        {
            return parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
        }
    }
}
