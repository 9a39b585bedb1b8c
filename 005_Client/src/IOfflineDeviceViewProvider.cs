/*
 * Gets the offline device view for a path, either directly or by passing the IAsyncResult from
 * Begin to End.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;

public interface IOfflineDeviceViewProvider
{
    IOfflineDeviceView GetOfflineDeviceView(string path, IModelContext modelContext, SystemId systemId);
    IAsyncResult BeginGetOfflineDeviceView(string path, IModelContext modelContext, SystemId systemId, AsyncCallback callback, object state);
    IOfflineDeviceView EndGetOfflineDeviceView(IAsyncResult asyncResult);
}
