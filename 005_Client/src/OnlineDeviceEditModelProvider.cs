/*
 * Produces the online edit device view model for a DeviceSpecifier, delegating to an
 * IOnlineDeviceEditViewProvider with the Begin/End asynchronous pattern. BeginCreate builds the
 * node path and hands its own AsyncResult to the factory as state. CreateCb takes that result back
 * from AsyncState, ends the factory call and completes the result with the view, which EndCreate
 * then returns. Create runs BeginCreate and EndCreate in sequence for callers that want a blocking
 * call.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Async;

/// <summary>
/// Creates the online edit view of a device (IOnlineDeviceEditView) from a DeviceSpecifier, at "/Objects/DeviceSet/{id}/Online/Edit".
/// </summary>
public class OnlineDeviceEditModelProvider : IModelProvider
{
	private readonly IOnlineDeviceEditViewProvider _factory;

	public OnlineDeviceEditModelProvider(IOnlineDeviceEditViewProvider onlineDeviceEditViewFactory)
	{
		if (onlineDeviceEditViewFactory == null)
		{
			throw new ArgumentNullException("onlineDeviceEditViewFactory");
		}
		_factory = onlineDeviceEditViewFactory;
	}

	public virtual IEnumerable<Type> AllowedSpecifierTypes => new List<Type>() { typeof(DeviceSpecifier) };

	public virtual Type ProducibleModelType => typeof(IOnlineDeviceEditView);

	public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
	{
		// No callback work is needed because EndCreate is called straight after and returns the
		// model.
		var ar = BeginCreate(modelSpecifier, modelContext, callbackAr => { }, null);
		return EndCreate(ar);
	}

	public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state)
	{
		var asyncResult = new AsyncResult<IModel>(callback, state);
		var specifier = modelSpecifier as DeviceSpecifier;
		if (specifier == null)
		{
			// A wrong specifier type fails before the factory is called, so nothing is started and
			// the callback is never invoked.
			throw new InvalidOperationException("DeviceSpecifier required to create this model");
		}
		string modelPath = NodePaths.DeviceSetPath + specifier.SystemIdentification + NodePaths.OnlineEditPath;
		_factory.BeginGetOnlineDeviceEditView(modelPath, modelContext, specifier.SystemIdentification, CreateCb, asyncResult);
		return asyncResult;
	}

	private void CreateCb(IAsyncResult ar)
	{
		// The cast only holds because BeginCreate passed this AsyncResult as the state of the
		// factory call.
		var result = (AsyncResult<IModel>)ar.AsyncState;
		var model = _factory.EndGetOnlineDeviceEditView(ar);
		result.SetAsCompleted(model, null, true);
	}

	public IModel EndCreate(IAsyncResult ar)
	{
		return ((AsyncResult<IModel>)ar).EndInvoke();
	}
}
