/*
 * Returns a template view for a path, either at once or through the Begin/End pair joined by
 * IAsyncResult.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;

public interface ITemplateViewProvider
{
    ITemplateView GetTemplateView(string path, IModelContext modelContext, SystemId systemId);
    IAsyncResult BeginGetTemplateView(string path, IModelContext modelContext, SystemId systemId, AsyncCallback callback, object state);
    ITemplateView EndGetTemplateView(IAsyncResult asyncResult);
}
