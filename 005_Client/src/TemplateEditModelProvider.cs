/*
 * Produces the current template edit view model for a TemplateSpecifier through an
 * ITemplateEditViewProvider, using the Begin/End asynchronous pattern. BeginCreate joins the
 * template set path, the system identification and the current edit suffix, then starts the
 * factory call with its own AsyncResult as state. CreateCb recovers that result, ends the factory
 * call and completes it with the view, which EndCreate returns. Create chains both for a blocking
 * call.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Async;

/// <summary>
/// Creates the template edit view of a device (ITemplateEditView) from a TemplateSpecifier, at "/Objects/TemplateSet/{id}/Current/Edit".
/// </summary>
public class TemplateEditModelProvider : IModelProvider
{
	private readonly ITemplateEditViewProvider _factory;

	public TemplateEditModelProvider(ITemplateEditViewProvider templateEditViewFactory)
	{
		if (templateEditViewFactory == null)
		{
			throw new ArgumentNullException("templateEditViewFactory");
		}
		_factory = templateEditViewFactory;
	}

	public virtual IEnumerable<Type> AllowedSpecifierTypes => new List<Type>() { typeof(TemplateSpecifier) };

	public virtual Type ProducibleModelType => typeof(ITemplateEditView);

	public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
	{
		// The empty callback is enough because EndCreate runs right away to collect the model.
		var ar = BeginCreate(modelSpecifier, modelContext, callbackAr => { }, null);
		return EndCreate(ar);
	}

	public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state)
	{
		var asyncResult = new AsyncResult<IModel>(callback, state);
		var specifier = modelSpecifier as TemplateSpecifier;
		if (specifier == null)
		{
			// Unlike the device providers, only a TemplateSpecifier is accepted; any other type
			// throws before the factory is called.
			throw new InvalidOperationException("TemplateSpecifier required to create this model");
		}
		string modelPath = NodePaths.TemplateSetPath + specifier.SystemIdentification + NodePaths.CurrentEditPath;
		_factory.BeginGetTemplateEditView(modelPath, modelContext, specifier.SystemIdentification, CreateCb, asyncResult);
		return asyncResult;
	}

	private void CreateCb(IAsyncResult ar)
	{
		// The cast depends on BeginCreate passing the AsyncResult as the factory call's state.
		var result = (AsyncResult<IModel>)ar.AsyncState;
		var model = _factory.EndGetTemplateEditView(ar);
		result.SetAsCompleted(model, null, true);
	}

	public IModel EndCreate(IAsyncResult ar)
	{
		return ((AsyncResult<IModel>)ar).EndInvoke();
	}
}
