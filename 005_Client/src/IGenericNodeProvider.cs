/*
 * Resolves a generic node from a Node or from a path string; only the path lookup has a Begin/End
 * asynchronous pair, where Begin's IAsyncResult is passed to End.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

public interface IGenericNodeProvider
{
    IGenericNode GetGenericNode(Node node, IModelContext modelContext, SystemId systemId);
    IGenericNode GetGenericNodeByPath(string path, IModelContext modelContext, SystemId systemId);
    IAsyncResult BeginGetGenericNode(string path, IModelContext modelContext, SystemId systemId, AsyncCallback callback, object state);
    IGenericNode EndGetGenericNode(IAsyncResult asyncResult);
}
