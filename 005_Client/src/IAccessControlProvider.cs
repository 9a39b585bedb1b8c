/*
 * Supplies an IAccessControl for a path, model context and system, either directly or through a
 * Begin/End asynchronous pair.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;

public interface IAccessControlProvider
{
    IAccessControl GetAccessControl(string path, IModelContext modelContext, SystemId systemId);
    IAsyncResult BeginGetAccessControl(string path, IModelContext modelContext, SystemId systemId, AsyncCallback callback, object state);
    IAccessControl EndGetAccessControl(IAsyncResult asyncResult);
}
