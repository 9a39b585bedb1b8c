/*
 * Returns a historic view for a path, either at once or by handing the IAsyncResult from Begin to
 * End.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;

public interface IHistoricViewProvider
{
    IHistoricView GetHistoricView(string path, IModelContext modelContext, SystemId systemId);
    IAsyncResult BeginGetHistoricView(string path, IModelContext modelContext, SystemId systemId, AsyncCallback callback, object state);
    IHistoricView EndGetHistoricView(IAsyncResult asyncResult);
}
