/*
 * Produces the online non-edit device view model for a DeviceSpecifier through an
 * IOnlineDeviceViewProvider, using the Begin/End asynchronous pattern. BeginCreate joins the
 * device set path, the system identification and the online non-edit suffix, then starts the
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
/// Creates the online view of a device (IOnlineDeviceView) from a DeviceSpecifier, at "/Objects/DeviceSet/{id}/Online/NonEdit".
/// </summary>
public class OnlineDeviceViewModelProvider : IModelProvider
{
	private readonly IOnlineDeviceViewProvider _factory;

	public OnlineDeviceViewModelProvider(IOnlineDeviceViewProvider onlineDeviceViewFactory)
	{
		if (onlineDeviceViewFactory == null)
		{
			throw new ArgumentNullException("onlineDeviceViewFactory");
		}
		_factory = onlineDeviceViewFactory;
	}

	public virtual IEnumerable<Type> AllowedSpecifierTypes => new List<Type>() { typeof(DeviceSpecifier) };

	public virtual Type ProducibleModelType => typeof(IOnlineDeviceView);

	public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
	{
		// An empty callback suffices since EndCreate is called at once to collect the model.
		var ar = BeginCreate(modelSpecifier, modelContext, callbackAr => { }, null);
		return EndCreate(ar);
	}

	public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state)
	{
		var asyncResult = new AsyncResult<IModel>(callback, state);
		var specifier = modelSpecifier as DeviceSpecifier;
		if (specifier == null)
		{
			// Throwing here, before the factory call, means no asynchronous work starts and the
			// callback never fires.
			throw new InvalidOperationException("DeviceSpecifier required to create this model");
		}
		string modelPath = NodePaths.DeviceSetPath + specifier.SystemIdentification + NodePaths.OnlineNonEditPath;
		_factory.BeginGetOnlineDeviceView(modelPath, modelContext, specifier.SystemIdentification, CreateCb, asyncResult);
		return asyncResult;
	}

	private void CreateCb(IAsyncResult ar)
	{
		// This cast depends on BeginCreate passing the AsyncResult as the factory call's state.
		var result = (AsyncResult<IModel>)ar.AsyncState;
		var model = _factory.EndGetOnlineDeviceView(ar);
		result.SetAsCompleted(model, null, true);
	}

	public IModel EndCreate(IAsyncResult ar)
	{
		return ((AsyncResult<IModel>)ar).EndInvoke();
	}
}
