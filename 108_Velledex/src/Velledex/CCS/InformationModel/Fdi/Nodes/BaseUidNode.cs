using System;
using System.Linq;
using System.Collections.Generic;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
	/// <summary>
	/// Base class for all nodes that utilize UIDs.
	/// </summary>
	public abstract class BaseUidNode : ConfigurationNode, ConfigNodeAdapter, IConfigurationReferenceOperations, INode, IConfigurationReferenceNode, IConfigurationNode
	{
		/// <summary>
		/// Creates an instance of a BaseUidNode.
		/// </summary>
		/// <param name="nodeData">internal data about this node.</param>
		/// <param name="nodeBuilder">interface to node builder to use to build child nodes.</param>
		/// <param name="referenceProviderManager">interface to reference provider for accessing component references.</param>
		/// <param name="attributeProviderManager">interface to attribute provider for accessing attributes.</param>
		protected BaseUidNode(NodeData nodeData, INodeBuilder nodeBuilder,
							  IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
			: base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
		{
		}

		/// <summary>
		/// Gets notified when the Value attribute has been read.
		/// </summary>
		public event EventHandler<ValueEventArgs<AttributeReadInfo>> ReadInfoChanged;


		/// <summary>
		/// Completes an End Read operation on the node.
		/// </summary>
		/// <param name="asyncResult">IAsyncResult used to coordinate the read operation.</param>
		/// <returns>list of read results</returns>
		/// <exception cref="ArgumentNullException">if asyncResult is null.</exception>
		/// <exception cref="System.ComponentModel.InvalidAsynchronousStateException">
		/// if asyncResult is not from a BeginRead call on this node.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// if read was not successfully initiated or already completed or cancelled.
		/// </exception>
		/// <exception cref="NodeComponentException">
		/// if an unexpected exception occurred while reading an attribute.
		/// </exception>
		public override IEnumerable<AttributeReadResult> EndRead(IAsyncResult asyncResult)
		{
			return ReadAttributesCore(asyncResult);
		}

		/// <summary>
		/// Completes an EndReadAll operation on the node.
		/// </summary>
		/// <param name="asyncResult">IAsyncResult used to coordinate the read operation.</param>
		/// <returns>list of read results.</returns>
		/// <exception cref="ArgumentNullException">if asyncResult is null.</exception>
		/// <exception cref="System.ComponentModel.InvalidAsynchronousStateException">
		/// if asyncResult is not from a BeginRead call on this node.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// if read was not successfully initiated or already completed or cancelled.
		/// </exception>
		/// <exception cref="NodeComponentException">
		/// if an unexpected exception occurred while reading an attribute.
		/// </exception>
		public override IEnumerable<AttributeReadResult> EndReadAll(IAsyncResult asyncResult)
		{
			// Both completion paths run the same conversion, so EndReadAll also raises
			// ReadInfoChanged.
			return ReadAttributesCore(asyncResult);
		}

		/// <summary>
		/// Handles when an attribute is read.
		/// </summary>
		/// <param name="asyncResult">IAsyncResult used to coordinate the read operation.</param>
		/// <returns>list of read results</returns>
		/// <exception cref="ArgumentNullException">if asyncResult is null.</exception>
		/// <exception cref="System.ComponentModel.InvalidAsynchronousStateException">
		/// if asyncResult is not from a BeginRead call on this node.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// if read was not successfully initiated or already completed or cancelled.
		/// </exception>
		/// <exception cref="NodeComponentException">
		/// if an unexpected exception occurred while reading an attribute.
		/// </exception>
		protected IEnumerable<AttributeReadResult> ReadAttributesCore(IAsyncResult asyncResult)
		{
			// Materializing the provider's results lets the "Value" results be modified in place
			// and still appear in the returned list.
			var dResults = base.AttributeService().EndReadAttributes(asyncResult).ToList();
			AttributeValueBox valueBox = null;

			// Exact, case-sensitive name match; the list is built once so the later checks and the
			// loop see the same results.
			IEnumerable<AttributeReadResult> valueResults = dResults.Where(x => x.AttributeName == "Value").ToList();
			if (valueResults.Any())
			{
				// Only the first "Value" result is checked for a box, and the cast throws if that
				// result is not an AttributeResult<object>.
				valueBox = (((AttributeResult<object>)valueResults.First()).AttributeValue as AttributeValueBox);
				if (valueBox != null && ReadInfoChanged != null)
				{
					// The handler gets the read info as both sender and event payload; it is
					// raised only when a box was found and someone subscribed.
					ReadInfoChanged(valueBox.ReadInfo, new ValueEventArgs<AttributeReadInfo>(valueBox.ReadInfo));
				}
			}
			// When the first "Value" value is not a box, later "Value" results are left as they
			// are, even if they hold boxes.
			if (valueBox != null)
			{
				foreach (AttributeResult<Object> ar in valueResults)
				{
					// All "Value" results take the first box's value as text, replacing the box
					// after subscribers were notified.
					ar.AttributeValue = valueBox.Value.ToString();
				}
			}

			return dResults;
		}

	}
}
