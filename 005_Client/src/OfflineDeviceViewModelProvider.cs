/*
 * Produces the offline non-edit device view model for a DeviceSpecifier by delegating to an
 * IOfflineDeviceViewProvider through the Begin/End asynchronous pattern. BeginCreate builds the
 * node path from the specifier's system identification and passes its own AsyncResult as the state
 * of the factory call. CreateCb takes that result back, ends the factory call and completes the
 * result with the view, which EndCreate then returns. Create chains the two for a blocking call.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Async;

/// <summary>
/// Creates the offline read-only view of a device (IOfflineDeviceView) from a DeviceSpecifier, at "/Objects/DeviceSet/{id}/Offline/NonEdit".
/// </summary>
public class OfflineDeviceViewModelProvider : IModelProvider
{
	private readonly IOfflineDeviceViewProvider _factory;

	public OfflineDeviceViewModelProvider(IOfflineDeviceViewProvider offlineDeviceViewFactory)
	{
		if (offlineDeviceViewFactory == null)
		{
			throw new ArgumentNullException("offlineDeviceViewFactory");
		}
		_factory = offlineDeviceViewFactory;
	}

	public virtual IEnumerable<Type> AllowedSpecifierTypes => new List<Type>() { typeof(DeviceSpecifier) };

	public virtual Type ProducibleModelType => typeof(IOfflineDeviceView);

	public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
	{
		// The empty callback is enough here because the result is read straight away through
		// EndCreate.
		var ar = BeginCreate(modelSpecifier, modelContext, callbackAr => { }, null);
		return EndCreate(ar);
	}

	public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state)
	{
		var asyncResult = new AsyncResult<IModel>(callback, state);
		var specifier = modelSpecifier as DeviceSpecifier;
		if (specifier == null)
		{
			// This throws after the AsyncResult exists but before the factory is called, so the
			// caller's callback never runs for a wrong specifier type.
			throw new InvalidOperationException("DeviceSpecifier required to create this model");
		}
		string modelPath = NodePaths.DeviceSetPath + specifier.SystemIdentification + NodePaths.OfflineNonEditPath;
		_factory.BeginGetOfflineDeviceView(modelPath, modelContext, specifier.SystemIdentification, CreateCb, asyncResult);
		return asyncResult;
	}

	private void CreateCb(IAsyncResult ar)
	{
		var result = (AsyncResult<IModel>)ar.AsyncState;
		var model = _factory.EndGetOfflineDeviceView(ar);
		result.SetAsCompleted(model, null, true);
	}

	public IModel EndCreate(IAsyncResult ar)
	{
		return ((AsyncResult<IModel>)ar).EndInvoke();
	}
}
