/*
 * Wraps a node whose data must carry the axis XML, and unpacks axis attribute reads after they
 * finish. The constructor reads the XML once from the node data and fails if it is absent. Both
 * read completions go through one filter. The filter ends the asynchronous attribute read and
 * looks at the units and value-range results. For each such boxed result it raises ReadInfoChanged
 * with the box's read info, then replaces the box with its inner value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velledex.CCS.Fdi.Core;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.BrowseFiltering;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class ResourceAxisNode : BaseResourceMenuNode, global::ResourceAxisNode, ConfigurationNode3, IConfigurationNode, INode, IConfigurationReferenceOperations
    {
        private string axisXml;

        public string AxisXml
        {
            get { return axisXml; }
            private set { axisXml = value; }
        }

        public ResourceAxisNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager,
              IAttributeProviderManager attributeProviderManager ) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            // A node built without the axis XML entry is rejected here, so AxisXml is set for
            // every constructed instance.
            if (!nodeData.Data.ContainsKey("ResourceAxisXmlKey"))
            {
                throw new ArgumentException("ResourceAxisXml not found in Node Data","nodeData");
            }
            AxisXml = (string)nodeData.Data["ResourceAxisXmlKey"];
        }

		public event EventHandler<ValueEventArgs<AttributeReadInfo>> ReadInfoChanged;

        /// <summary>
        /// Single and bulk reads finish identically, so both delegate to the shared filter.
        /// </summary>
        public override IEnumerable<AttributeReadResult> EndRead(IAsyncResult asyncResult)
        {
            return FilterReadResults(asyncResult);
        }

        public override IEnumerable<AttributeReadResult> EndReadAll(IAsyncResult asyncResult)
        {
            return FilterReadResults(asyncResult);
        }

        protected IEnumerable<AttributeReadResult> FilterReadResults(IAsyncResult asyncResult)
        {
            // Materialising once means the results changed below are the same objects that get
            // returned.
            var results = AttributeService().EndReadAttributes(asyncResult).ToList();

            // Only these three names are unpacked; any other attribute, such as one named "units"
            // in another case, is returned as read.
            List<AttributeReadResult> axisResults = results.Where(r => r.AttributeName == "Units" || r.AttributeName == "MinValue" || r.AttributeName == "MaxValue").ToList();
            foreach (AttributeReadResult result in axisResults)
            {
                // Failed reads and values that are not an AttributeValueBox pass through untouched
                // and raise no event.
                if( result.Status.IsSuccessful )
                {
                    AttributeValueBox linkResult = result.AttributeValue as AttributeValueBox;
                    if (linkResult != null)
                    {
                        //Raise Value change event
                        if (ReadInfoChanged != null)
                            ReadInfoChanged(linkResult.ReadInfo, new ValueEventArgs<AttributeReadInfo>(linkResult.ReadInfo));
                        // Callers then see the plain inner value in place of the box.
                        result.AttributeValue = linkResult.Value;
                    }
                }
            }
            // The full list is returned in its original order, not just the three axis attributes.
            return results;
        }
   }
}
