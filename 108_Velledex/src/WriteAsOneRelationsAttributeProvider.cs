/*
 * Serves the single attribute WriteAsOneRelations for configuration reference nodes. A read
 * fetches the node's write-as-one set through a synchronous wrapper and hands it to the injected
 * IWriteRelationProvider, which turns it into relations. All work happens inside
 * BeginReadAttributes, which returns an already completed result that EndReadAttributes unwraps. A
 * StatusException from the relation provider is turned into the attribute's status with a null
 * value, while other exceptions leave BeginReadAttributes directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public class WriteAsOneRelationsAttributeProvider : IAttributeProvider
{
	private readonly IWriteRelationProvider _writeAsOneRelationsAttributeHandler;
	CallContext _callContext;
	private readonly List<string> _attributeNames = new List<string> { "WriteAsOneRelations" };

	public WriteAsOneRelationsAttributeProvider(IWriteRelationProvider writeAsOneRelationsAttributeHandler)
	{
		_writeAsOneRelationsAttributeHandler = writeAsOneRelationsAttributeHandler;
	}

	public IEnumerable<string> GetReadableAttributes()
	{
		return _attributeNames;
	}

	public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
	{
		// Throws ArgumentException unless the request names exactly WriteAsOneRelations, before
		// the node is cast or anything is fetched.
		ValidateAttributeName(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node);

		// Throws InvalidCastException for a node that does not implement
		// IConfigurationReferenceNode.
		IConfigurationReferenceNode referenceNode = (IConfigurationReferenceNode)internalReadSpecifier.Node;

		_callContext = internalReadSpecifier.CallContext;

		var result = ConfigurationSynchronousWrapper.GetWriteAsOneSet(referenceNode.ConfigurationManager, internalReadSpecifier.CallContext);

		IEnumerable<WriteAsOneRelation> children = null;
		Status status = result.Status;

		// If fetching the set fails, its status is reported and the value stays null.
		if (result.Status.IsSuccessful)
		{
			try
			{
				children = _writeAsOneRelationsAttributeHandler.GetWriteRelations(referenceNode, internalReadSpecifier.CallContext, result.WriteAsOnes);
			}
			catch (StatusException statusException)
			{
				// The relation provider throws StatusException when a child lookup fails; its
				// status replaces the set's status and children stays null.
				status = statusException.Status;
			}
		}

		AttributeReadResult attributeReadResult = new AttributeReadResult
		{
			AttributeName = "WriteAsOneRelations",
			Status = status,
			AttributeValue = children
		};

		var list = new List<AttributeReadResult> { attributeReadResult };

		var attributeReadResults = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
		attributeReadResults.SetAsCompleted(list, null, true);

		return attributeReadResults;
	}

	private static void ValidateAttributeName(IEnumerable<string> attributes, INode node)
	{
		// Lists the input once, so that the count check and Single do not enumerate the sequence
		// twice. For example, ["WriteAsOneRelations"] passes, while [] or ["A","B"] fail the count
		// check.
		IList<string> attributeArray = attributes as IList<string> ?? attributes.ToList();

		if (attributeArray.Count() != 1)
		{
			throw new ArgumentException("Invalid attributes count. This provider supports only WriteAsOneRelations.");
		}

		string attribute = attributeArray.Single();

		if (string.IsNullOrEmpty(attribute))
		{
			throw new ArgumentException("Attribute can not be null or empty");
		}

		else if (attribute != "WriteAsOneRelations")
		{
			throw new ArgumentException($"Attribute {attribute} does exists for node {node}");
		}
	}

	public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
	{
		// Throws InvalidCastException for an IAsyncResult that did not come from
		// BeginReadAttributes.
		return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
	}
}
