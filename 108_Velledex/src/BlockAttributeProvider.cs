using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Use this class to return Block Instance Reference Attributes.
/// </summary>
public class BlockAttributeProvider : IAttributeProvider
{
	#region Attributes

	/// <summary>
	/// Gets a list of the configuration attributes that can be read by this handler.
	/// </summary>
	/// <returns>A list of attribute names.</returns>
	public IEnumerable<string> GetReadableAttributes()
	{
		// These names must match the switch cases in BeginReadAttributes, or a listed name will
		// throw when it is read.
		return new List<string>
		{
			"BlockIndex",
			"BlockType"
		};
	}

	/// <summary>
	/// Initiates the async read of the block attributes.
	/// </summary>
	/// <param name="internalReadSpecifier">The read specifier, containing all the items to be read.</param>
	/// <param name="callback">Callback to call when the operation completes asynchronously.</param>
	/// <param name="state">The object state.</param>
	/// <returns>The IAsyncResult, contains the read attribute value results.</returns>
	public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
	{
		var attributeResults = new List<AttributeReadResult>();

		// An empty attribute list gives a completed result holding no entries.
		foreach (var attribute in internalReadSpecifier.AttributeNames)
		{
			// One bad name aborts the whole read by throwing, so no partial results are returned
			// for the other names.
			if (string.IsNullOrEmpty(attribute))
			{
				throw new System.ArgumentException(string.Format("Attribute can not be null or empty"));
			}

			var result = new AttributeReadResult();
			var status = new Status(null, StatusType.Good, true);
			// The cast throws InvalidCastException if the node is not a BlockNode; callers must
			// route only block nodes here.
			var blockNode = (BlockNode) internalReadSpecifier.Node;
			object value = null;

			switch (attribute)
			{
				case ("BlockIndex"):
					value = blockNode.BlockReference.BlockIndex;
					break;
				case ("BlockType"):
					value = blockNode.BlockReference.BlockType;
					break;
				default:
					throw new System.ArgumentException(string.Format("Attribute {0} does exists for the Block attribute provider for node {1}", attribute, internalReadSpecifier.Node.NodeId));
			}

			result.AttributeName = attribute;
			result.Status = status;
			result.AttributeValue = value;
			attributeResults.Add(result);
		}

		// The read runs synchronously; the result is completed before it is returned, so the
		// callback fires on the caller's thread.
		var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
		asyncResult.SetAsCompleted(attributeResults, null, true);
		return asyncResult;
	}

	/// <summary>
	/// Handles the async completion of the attribute read method.
	/// </summary>
	/// <param name="asyncResult">The result of the operation.</param>
	/// <returns>An array of Attribute READ results, these results contain the Attribute names, values and results (status).</returns>
	/// <exception cref="StatusException">Thrown if an error occurs while handling the attribute processing.</exception>
	public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
	{
		return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
	}

	#endregion
}
