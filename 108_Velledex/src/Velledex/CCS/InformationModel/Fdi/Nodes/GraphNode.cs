namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Velledex.CCS.InformationModel.Data;
    using Velledex.CCS.InformationModel.Framework.Common;
    using Velledex.CCS.InformationModel.Fdi.Interfaces;

    /// <summary>
    /// Graph NodeObject
    /// </summary>
    public class GraphNode : ConfigurationNode, IConfigurationReferenceOperations
    {
        #region Events

        /// <summary>
        /// Raised when the value attribute of the graph has been read.
        /// </summary>
        public event EventHandler<ValueEventArgs<AttributeReadInfo>> ReadInfoChanged;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphNode"/> class.
        /// </summary>
        /// <param name="nodeData">The node data.</param>
        /// <param name="builder">The node builder.</param>
        /// <param name="referenceProviderManager">The reference provider manager.</param>
        /// <param name="attributeProviderManager">The attribute provider manager.</param>
        public GraphNode(NodeData nodeData,
                        INodeBuilder builder,
                        IReferenceProviderManager referenceProviderManager,
                        IAttributeProviderManager attributeProviderManager)
            : base(nodeData, builder, referenceProviderManager, attributeProviderManager)
        {
        }

        /// <inheritdoc />
        public override IEnumerable<AttributeReadResult> EndRead(IAsyncResult asyncResult)
        {
            // Both read paths go through the same filter, so a single read and a full read both
            // hand back the graph rather than its binding.
            return EndReadFiltered(asyncResult);
        }

        /// <inheritdoc />
        public override IEnumerable<AttributeReadResult> EndReadAll(IAsyncResult asyncResult)
        {
            return EndReadFiltered(asyncResult);
        }

        /// <summary>
        /// Ends the read and replaces the graph binding of the value attribute by its graph.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns></returns>
        protected IEnumerable<AttributeReadResult> EndReadFiltered(IAsyncResult asyncResult)
        {
            // The results are materialized once, so the item changed below is one of the items
            // returned.
            var allResults = base.AttributeService().EndReadAttributes(asyncResult).ToList();
            var results = allResults.Where(r => r.AttributeName == "Value").ToList();

            if (results.Any())
            {
                // Single throws if the provider delivered more than one "Value" result.
                var valueResult = results.Single();

                // Values of any other type pass through unchanged and raise no event.
                if (valueResult.AttributeValue is GraphBinding value)
                {
                    if (ReadInfoChanged != null)
                    {
                        // The sender is the read info, not this node. Subscribers are notified
                        // before the binding is swapped for its graph.
                        ReadInfoChanged(value.ReadInfo, new ValueEventArgs<AttributeReadInfo>(value.ReadInfo));
                    }

                    valueResult.AttributeValue = value.ModelGraph;
                }
            }

            return allResults;
        }
    }
}
