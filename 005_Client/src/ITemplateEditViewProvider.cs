/*
 * Returns a template edit view for a path, either synchronously or by calling Begin and then End
 * with its IAsyncResult.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;

public interface ITemplateEditViewProvider
{
    ITemplateEditView GetTemplateEditView(string path, IModelContext modelContext, SystemId systemId);
    IAsyncResult BeginGetTemplateEditView(string path, IModelContext modelContext, SystemId systemId, AsyncCallback callback, object state);
    ITemplateEditView EndGetTemplateEditView(IAsyncResult asyncResult);
}
