/*
 * Offers one readable attribute, "Bookmark", and answers a read by building bookmark XML through
 * the injected writer. The work is done synchronously inside BeginReadAttributes, so
 * EndReadAttributes only collects the finished result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public class BookmarkAttributeProvider : IAttributeProvider
{
	private readonly IUidAttributeWriter _uidAttributeWriter;

	private readonly List<string> _attributeNames = new List<string>
	{
		"Bookmark"
	};

	public BookmarkAttributeProvider(IUidAttributeWriter uidAttributeWriter)
	{
		this._uidAttributeWriter = uidAttributeWriter;
	}

	public IEnumerable<string> GetReadableAttributes()
	{
		return this._attributeNames;
	}

	public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
	{
		// Single throws unless exactly one attribute name is requested; the check then rejects
		// names outside _attributeNames.
		AttributeProviderHandler.CheckAttributeExists(internalReadSpecifier.AttributeNames.Single<string>(), internalReadSpecifier.Node, this._attributeNames);
		// Both casts throw if the node is not both IBookmarkable and IConfigurationReferenceNode.
		IBookmarkable bookmarkable = (IBookmarkable)internalReadSpecifier.Node;
		IConfigurationReferenceNode referenceNode = (IConfigurationReferenceNode)bookmarkable;
		string text;
		// A failing status is not thrown; it travels in the read result with whatever text the
		// writer produced.
		Status status = this._uidAttributeWriter.BuildBookmarkXml(bookmarkable.BookmarkGeneratorType, referenceNode.ConfigurationReference.DdItem.GetType(), referenceNode.ConfigurationReference.Identifier, out text);
		AttributeReadResult attributeReadResult = new AttributeReadResult
		{
			AttributeName = "Bookmark",
			Status = status,
			AttributeValue = text
		};
		// The result is completed before it is returned, holding a one-element list.
		AsyncResult<IEnumerable<AttributeReadResult>> asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
		asyncResult.SetAsCompleted(new List<AttributeReadResult>
		{
			attributeReadResult
		}, null, true);
		return asyncResult;
	}

	public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
	{
		// Needs the IAsyncResult returned by BeginReadAttributes.
		return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
	}
}
