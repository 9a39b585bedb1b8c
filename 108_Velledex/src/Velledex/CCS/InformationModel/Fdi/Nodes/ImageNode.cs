namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Velledex.CCS.InformationModel.Data;
    using Velledex.CCS.InformationModel.Framework.Common;
    using Velledex.CCS.InformationModel.Fdi.Interfaces;

    /// <summary>
    /// Image NodeObject
    /// </summary>
    public class ImageNode : ConfigurationNode, IImageNode, IConfigurationReferenceOperations
    {
        #region Attributes

        /// <summary>
        /// The parent menu style.
        /// </summary>
        private ImsMenuStyle parentMenuStyle;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the style of the parent menu.
        /// </summary>
        /// <value>The parent menu style.</value>
        public ImsMenuStyle ParentMenuStyle
        {
            get
            {
                return this.parentMenuStyle;
            }

            private set
            {
                this.parentMenuStyle = value;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the link attribute of the image has been read.
        /// </summary>
        public event EventHandler<ValueEventArgs<AttributeReadInfo>> ReadInfoChanged;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageNode"/> class.
        /// </summary>
        /// <param name="nodeData">The node data.</param>
        /// <param name="builder">The node builder.</param>
        /// <param name="referenceProviderManager">The reference provider manager.</param>
        /// <param name="attributeProviderManager">The attribute provider manager.</param>
        public ImageNode(NodeData nodeData,
                        INodeBuilder builder,
                        IReferenceProviderManager referenceProviderManager,
                        IAttributeProviderManager attributeProviderManager)
            : base(nodeData, builder, referenceProviderManager, attributeProviderManager)
        {
            // This check runs only after the base constructor has finished, and a missing key
            // rejects the whole node.
            if (!nodeData.Data.ContainsKey("ParentMenuStyle"))
            {
                throw new ArgumentException("ParentMenuStyle not found in Node Data", "nodeData");
            }

            // The stored object must be an ImsMenuStyle. Anything else makes this cast throw an
            // InvalidCastException instead of an ArgumentException.
            ParentMenuStyle = (ImsMenuStyle)nodeData.Data["ParentMenuStyle"];
        }

        /// <inheritdoc />
        public override IEnumerable<AttributeReadResult> EndRead(IAsyncResult asyncResult)
        {
            // Both read paths go through the same filter, so a single read and a full read both
            // hand back the link rather than the lookup result.
            return EndReadFiltered(asyncResult);
        }

        /// <inheritdoc />
        public override IEnumerable<AttributeReadResult> EndReadAll(IAsyncResult asyncResult)
        {
            return EndReadFiltered(asyncResult);
        }

        /// <summary>
        /// Ends the read and replaces the lookup result of the link attribute by its link.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns></returns>
        protected IEnumerable<AttributeReadResult> EndReadFiltered(IAsyncResult asyncResult)
        {
            // The results are materialized once, so the item changed below is one of the items
            // returned.
            var allResults = base.AttributeService().EndReadAttributes(asyncResult).ToList();
            // The link is carried by the "HasLink" attribute. Reads without it are returned
            // untouched.
            var results = allResults.Where(r => r.AttributeName == "HasLink").ToList();

            if (results.Any())
            {
                // Single throws if the provider delivered more than one "HasLink" result.
                var valueResult = results.Single();

                // Values of any other type pass through unchanged and raise no event.
                if (valueResult.AttributeValue is AttributeValueBox value)
                {
                    if (ReadInfoChanged != null)
                    {
                        // The sender is the read info, not this node. Subscribers are notified
                        // before the lookup result is replaced.
                        ReadInfoChanged(value.ReadInfo, new ValueEventArgs<AttributeReadInfo>(value.ReadInfo));
                    }

                    // From here on, callers see only the link, not the lookup result.
                    valueResult.AttributeValue = value.Value;
                }
            }

            return allResults;
        }
    }
}
