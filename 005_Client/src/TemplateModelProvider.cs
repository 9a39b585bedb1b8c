/*
 * Produces ITemplateView models for a TemplateSpecifier through an asynchronous template view
 * factory. BeginCreate builds the model path and starts the factory call, passing its own
 * AsyncResult as the state. InvokeMethodCompleted takes that result back, ends the factory call
 * and completes it with the view or the caught exception. EndCreate returns the outcome through
 * EndInvoke, and Create runs Begin and End back to back.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Async;

public class TemplateModelProvider : IModelProvider
{
	private readonly ITemplateViewProvider _factory;

	public virtual IEnumerable<Type> AllowedSpecifierTypes
	{
		// A new list is built on every read.
		get { return new List<Type> { typeof(TemplateSpecifier) }; }
	}

	public virtual Type ProducibleModelType
	{
		get { return typeof(ITemplateView); }
	}

	public TemplateModelProvider(ITemplateViewProvider factory)
	{
		if (factory == null)
			throw new ArgumentNullException("factory", "Must provide a valid factory");

		_factory = factory;
	}

	public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
	{
		// The callback does nothing, since Create gets the result from EndCreate.
		IAsyncResult asyncResult = BeginCreate(modelSpecifier, modelContext, result => { }, null);
		return EndCreate(asyncResult);
	}

	public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, Object state)
	{
		AsyncResult<IModel> asyncResult = new AsyncResult<IModel>(callback, state);

		// attempt to cast the model specifier as a TemplateSpecifier type
		TemplateSpecifier templateSpecifier = modelSpecifier as TemplateSpecifier;

		// Thrown synchronously before any factory call, so no callback follows.
		if (templateSpecifier == null)
			throw new InvalidOperationException("TemplateSpecifier is needed to create this model");

		// Plain concatenation with no separator added, so the parts must already carry any
		// delimiters.
		String modelPath = NodePaths.TemplateSetPath + templateSpecifier.SystemIdentification + NodePaths.CurrentNonEditPath;

		_factory.BeginGetTemplateView(modelPath,
			modelContext,
			templateSpecifier.SystemIdentification,
			InvokeMethodCompleted,
			asyncResult);

		return asyncResult;
	}

	private void InvokeMethodCompleted(IAsyncResult ar)
	{
		AsyncResult<IModel> asyncResult = (AsyncResult<IModel>)ar.AsyncState;

		ITemplateView templateView;
		try
		{
			templateView = _factory.EndGetTemplateView(ar);
		}
		catch (Exception ex)
		{
			// The exception is stored in the result rather than thrown on the completion thread.
			asyncResult.SetAsCompleted(null, ex, true);
			return;
		}

		asyncResult.SetAsCompleted(templateView, null, true);
	}

	public IModel EndCreate(IAsyncResult ar)
	{
		// An IAsyncResult not made by BeginCreate fails this cast with InvalidCastException.
		return ((AsyncResult<IModel>)ar).EndInvoke();
	}
}
