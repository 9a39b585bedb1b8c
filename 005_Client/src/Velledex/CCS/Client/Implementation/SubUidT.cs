using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// An element of a UID that stands for an information model node; NodeId names that node.
    /// </summary>
    [Serializable]
    public abstract class SubUidT : ParameterItem
    {
        /// <summary>Creates an empty element.</summary>
        protected SubUidT()
        {
        }

        /// <summary>Creates an element from an existing one.</summary>
        protected SubUidT(SubUidT cloneExisting) : base(cloneExisting)
        {
            if (cloneExisting != null)
            {
                NodeId = cloneExisting.NodeId;
            }
        }

        /// <summary>The "NodeId" attribute; null when the element has none.</summary>
        [XmlAttribute("NodeId")]
        public string NodeId { get; set; }

        /// <summary>The node id text of this element.</summary>
        public string GetNodeIdString()
        {
            return NodeId;
        }
    }
}
