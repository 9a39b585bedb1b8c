using Velledex.CCS.InformationModel.Data;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Framework.Common
{
    /// <summary>
    /// This class defines the Node data implementation.
    /// </summary>
    public class NodeData
    {
        // Properties

        public NodeId NodeId { get; set; }

        public string BrowseName { get; set; }

        public string BrowsePath { get; set; }

        /// <summary>
        /// Property map keyed by name; may be null when no data was set.
        /// </summary>
        public IDictionary<string, object> Data { get; set; }

        /// <summary>
        /// Type of the node, kept apart from its browse details.
        /// </summary>
        public BaseObjectType TypeDefinition { get; set; }
    }
}
