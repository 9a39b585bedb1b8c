/*
 * Gets the online device view for a path, either directly or by passing the IAsyncResult from
 * Begin to End.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;

public interface IOnlineDeviceViewProvider
{
    IOnlineDeviceView GetOnlineDeviceView(string path, IModelContext modelContext, SystemId systemId);
    IAsyncResult BeginGetOnlineDeviceView(string path, IModelContext modelContext, SystemId systemId, AsyncCallback callback, object state);
    IOnlineDeviceView EndGetOnlineDeviceView(IAsyncResult asyncResult);
}
