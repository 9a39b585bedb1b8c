/*
 * Gets the offline device edit view for a path in a context and system, either directly or by
 * calling Begin, then End with its IAsyncResult.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;

public interface IOfflineDeviceEditViewProvider
{
    IOfflineDeviceEditView GetOfflineDeviceEditView(string path, IModelContext modelContext, SystemId systemId);
    IAsyncResult BeginGetOfflineDeviceEditView(string path, IModelContext modelContext, SystemId systemId, AsyncCallback callback, object state);
    IOfflineDeviceEditView EndGetOfflineDeviceEditView(IAsyncResult asyncResult);
}
