using System;
using System.Linq;
using System.Collections.Generic;

using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Data;


namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
	/// <summary>
	/// Representation of the BaseResourceType.
	/// This node implements all properties from the BaseMenuNode, and
	/// the BaseResourceType components, with the exception of the ResourceDetails component.
	/// </summary>
	public class BaseResourceUidNode : BaseResourceMenuNode, IConfigurationReferenceOperations, INode
	{

#region Constructor
		/// <summary>
		/// Create a BaseResourceUid
		/// </summary>
		/// <param name="nodeData">internal data about this node</param>
		/// <param name="nodeBuilder">interface to node builder to use to build child nodes</param>
		/// <param name="referenceManager">interface to reference provider for accessing component references</param>
		/// <param name="attributeProviderManager">Interface to attribute provider for accessing attributes</param>
		public BaseResourceUidNode(NodeData nodeData, INodeBuilder nodeBuilder,
					  IReferenceProviderManager referenceManager, IAttributeProviderManager attributeProviderManager)
			: base(nodeData, nodeBuilder, referenceManager, attributeProviderManager) { }
#endregion

#region Events
		/// <summary>
		/// Event to indicate the Value attribute has been read.
		/// </summary>
		public event EventHandler<ValueEventArgs<AttributeReadInfo>> ReadInfoChanged;
#endregion

#region Methods
		/// <summary>
		/// Completes an End Read operation on the node.
		/// </summary>
		/// <param name="asyncResult">used to coordinate the read operation.</param>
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
		public override IEnumerable<AttributeReadResult> EndRead(IAsyncResult asyncResult)
		{
			// EndRead and EndReadAll share the same completion, so both raise the event and
			// convert values alike.
			return ReadAttributes(asyncResult);
		}

		/// <summary>
		/// Completes an End ReadALl operation on the node.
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
			return ReadAttributes(asyncResult);
		}

		/// <summary>
		/// Handles when an attribute is read.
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
		protected IEnumerable<AttributeReadResult> ReadAttributes(IAsyncResult asyncResult)
		{
			// The results are materialized once so the same result objects are both inspected and
			// returned; the edits made below are visible in the returned list.
			var dResults = base.AttributeService().EndReadAttributes(asyncResult).ToList();
			AttributeValueBox valueBox = null;

			// The name match is exact and case-sensitive; ToList keeps the filter from being
			// re-evaluated by Any, First and the loop below.
			IEnumerable<AttributeReadResult> valueResults = dResults.Where(x => x.AttributeName == "Value").ToList();

			if (valueResults.Any())
			{
				// Only the first "Value" result decides whether a box is present. The hard cast
				// throws InvalidCastException if that result is not an AttributeResult<object>.
				valueBox = (((AttributeResult<object>)valueResults.First()).AttributeValue as AttributeValueBox);
				if (valueBox != null && ReadInfoChanged != null)
				{
					// The read info is passed both as the sender and inside the event args, so
					// handlers receive it whichever one they inspect.
					ReadInfoChanged(valueBox.ReadInfo, new ValueEventArgs<AttributeReadInfo>(valueBox.ReadInfo));
				}
			}

			// With no "Value" result, or a first value that is not an AttributeValueBox, all
			// results are returned unchanged.
			if (valueBox != null)
			{
				foreach (AttributeResult<object> ar in valueResults)
				{
					// Every "Value" result gets the text of the first result's boxed value, even
					// when a later result held a different value. The event is raised before this
					// replacement, so handlers still see the boxed read details.
					ar.AttributeValue = valueBox.Value.ToString();
				}
			}

			return dResults;
		}

#endregion

	}
}
