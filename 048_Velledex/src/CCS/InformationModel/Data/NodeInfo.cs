/*
 * Describes a node to be created: its .NET type, a non-empty browse name, its type definition and
 * a dictionary of extra data. Both constructors run the same checks in Init, which also gives Data
 * a fresh empty dictionary. The second constructor then replaces that dictionary with the
 * caller's.
 */
namespace Velledex.CCS.InformationModel.Data
{
    using System;
    using System.Collections.Generic;

    public class NodeInfo
    {
        public NodeInfo(Type nodeType, string browseName, BaseObjectType typeDefinition)
        {
            this.Init(nodeType, browseName, typeDefinition);
        }

        public NodeInfo(Type nodeType, string browseName, BaseObjectType typeDefinition, IDictionary<string, object> data)
        {
            this.Init(nodeType, browseName, typeDefinition);

            // This check runs after Init, so a null node type, empty browse name or null type
            // definition is reported before a null dictionary.
            if (data == null)
            {
                throw new ArgumentNullException("data", "Data cannot be null for this constructor of NodeInfo.");
            }

            // The caller's dictionary is kept by reference, so later changes to it show through
            // Data.
            this.Data = data;
        }

        public Type NodeType { get; private set; }

        public string BrowseName { get; private set; }

        public IDictionary<string, object> Data { get; private set; }

        /// <summary>
        /// The type definition of this node.
        /// </summary>
        public BaseObjectType TypeDefinition { get; private set; }

        private void Init(Type nodeType, string browseName, BaseObjectType typeDefinition)
        {
            if (nodeType == null)
            {
                throw new ArgumentNullException("nodeType", "Node type is null");
            }

            if (string.IsNullOrEmpty(browseName))
            {
                throw new ArgumentException("Browse name is empty or null", "browseName");
            }

            if (typeDefinition == null)
            {
                throw new ArgumentNullException("typeDefinition", "TypeDefinition is null");
            }

            this.NodeType = nodeType;
            this.BrowseName = browseName;
            this.TypeDefinition = typeDefinition;
            this.Data = new Dictionary<string, object>();
        }
    }
}
