/*
 * A configuration reference node that reports its node type, raises change notifications and
 * fetches its bookmark asynchronously. The IAsyncResult from each BeginGetBookmark call is passed
 * to EndGetBookmark, which returns the bookmark result.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public interface IBookmarkNode:IConnectionNode,IChangeNotifier,INode,IConfigurationReferenceNode,IConfigurationNode
{
	Type NodeType { get; }

	IAsyncResult BeginGetBookmark(CallContext context, AsyncCallback callback, object state);

	BookmarkResult EndGetBookmark(IAsyncResult asyncResult);
}
