/*
 * Returns a historic edit view for a path, either synchronously or by calling
 * BeginGetHistoricEditView and passing its IAsyncResult to EndGetHistoricEditView.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;

public interface IHistoricEditViewProvider
{
    IHistoricEditView GetHistoricEditView(string path, IModelContext modelContext, SystemId systemId);
    IAsyncResult BeginGetHistoricEditView(string path, IModelContext modelContext, SystemId systemId, AsyncCallback callback, object state);
    IHistoricEditView EndGetHistoricEditView(IAsyncResult asyncResult);
}
