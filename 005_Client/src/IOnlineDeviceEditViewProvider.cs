/*
 * Gets the online device edit view for a path, either synchronously or by calling Begin and then
 * End with the returned IAsyncResult.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;

public interface IOnlineDeviceEditViewProvider
{
    IOnlineDeviceEditView GetOnlineDeviceEditView(string path, IModelContext modelContext, SystemId systemId);
    IAsyncResult BeginGetOnlineDeviceEditView(string path, IModelContext modelContext, SystemId systemId, AsyncCallback callback, object state);
    IOnlineDeviceEditView EndGetOnlineDeviceEditView(IAsyncResult asyncResult);
}
