/*
 * Turns model specifiers into client models by passing each request to an injected node or view
 * provider through the Begin/End asynchronous pattern. Each BeginCreate checks that the specifier
 * has the expected type. It then builds the arguments for the provider call and starts it, passing
 * its own AsyncResult<IModel>. When the provider calls back, the model is taken from the
 * provider's End method and stored in that AsyncResult with SetAsCompleted. EndCreate casts the
 * handle back and returns the model from EndInvoke. Create chains BeginCreate and EndCreate to
 * give a synchronous entry point.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;

/// <summary>
/// Model Provider to create Generic Node Model
/// </summary>
public class GenericNodeModelProvider : IModelProvider
{
	/// <summary>
	/// Reference to model factory interface to get the generic node
	/// </summary>
	private readonly IGenericNodeProvider _genericNodeFactory;

	/// <summary>
	/// The factory is stored as given, and every BeginCreate call on this instance goes through it.
	/// </summary>
	public GenericNodeModelProvider(IGenericNodeProvider factory)
	{
		_genericNodeFactory = factory;
	}

	/// <summary>
	/// A new list is built on each read, so a caller that changes the returned list does not change
	/// what later reads return.
	/// </summary>
	public virtual IEnumerable<Type> AllowedSpecifierTypes => new List<Type> { typeof(GenericNodeSpecifier) };

	public virtual Type ProducibleModelType => typeof(IGenericNode);

	public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
	{
		// The callback is left empty because this method gets the model from EndCreate rather than
		// from a callback.
		var ar = BeginCreate(modelSpecifier, modelContext, callbackAr => { }, null);
		return EndCreate(ar);
	}

	public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state)
	{
		var ar = new AsyncResult<IModel>(callback, state);

		// A null specifier, or any type other than GenericNodeSpecifier, fails here before the
		// node provider is called.
		var specifier = modelSpecifier as GenericNodeSpecifier;
		if (specifier == null)
		{
			// This is thrown directly from BeginCreate, or from Create, and not through EndCreate,
			// because no asynchronous work has started yet.
			throw new InvalidOperationException("GenericNodeSpecifier is needed to create this model");
		}

		// The path comes from the specifier. The SystemId is fixed, built from the "<<Root>>"
		// string, and does not come from the specifier. The lambda uses the captured ar, so the
		// state argument is only passed along.
		_genericNodeFactory.BeginGetGenericNode(specifier.Path, modelContext, new SystemId("<<Root>>"),
			callbackAr =>
			{
				var model = _genericNodeFactory.EndGetGenericNode(callbackAr);
				ar.SetAsCompleted(model, null, true);
			}, ar);

		return ar;
	}

	public IModel EndCreate(IAsyncResult ar)
	{
		// A handle that is not an AsyncResult<IModel> makes this cast throw InvalidCastException,
		// so only handles from this class's BeginCreate fit here.
		return ((AsyncResult<IModel>)ar).EndInvoke();
	}
}

/// <summary>
/// Model provider to create Historic Edit Model
/// </summary>
public class HistoricEditModelProvider : IModelProvider
{
	/// <summary>
	/// Reference to IHistoricEditViewProvider to get the historic edit view
	/// </summary>
	private readonly IHistoricEditViewProvider factory;

	public HistoricEditModelProvider(IHistoricEditViewProvider factory)
	{
		if (factory == null)
		{
			throw new ArgumentNullException(nameof(factory), "Must provide a valid factory");
		}

		this.factory = factory;
	}

	/// <summary>
	/// The HistoricModelProvider accepts the same specifier type, so ProducibleModelType is what
	/// tells the two apart.
	/// </summary>
	public virtual IEnumerable<Type> AllowedSpecifierTypes => new List<Type> { typeof(HistoricSpecifier) };

	public virtual Type ProducibleModelType => typeof(IHistoricEditView);

	public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
	{
		var ar = BeginCreate(modelSpecifier, modelContext, callbackAr => { }, null);
		return EndCreate(ar);
	}

	public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state)
	{
		AsyncResult<IModel> ar;

		string modelPath;
		var specifier = modelSpecifier as HistoricSpecifier;
		if (specifier == null)
		{
			throw new InvalidOperationException("Need HistoricSpecifier for this model creation");
		}

		ar = new AsyncResult<IModel>(callback, state);
		// The path is built from SystemIdentification. For example, an identification of 7 gives
		// "/Objects/HistoricSet/7/Historic/Edit". The same identification is also passed as the
		// third argument.
		modelPath = $"/Objects/HistoricSet/{specifier.SystemIdentification}/Historic/Edit";
		factory.BeginGetHistoricEditView(modelPath, modelContext, specifier.SystemIdentification,
			callbackResult =>
			{
				var model = factory.EndGetHistoricEditView(callbackResult);
				ar.SetAsCompleted(model, null, true);
			}, ar);
		return ar;
	}

	public IModel EndCreate(IAsyncResult ar)
	{
		return ((AsyncResult<IModel>)ar).EndInvoke();
	}
}

/// <summary>
/// Model Provider to create Historic Non Edit Model
/// </summary>
public class HistoricModelProvider : IModelProvider
{
	/// <summary>
	/// Reference to Model Factory to get the Historic Non Edit Model
	/// </summary>
	private readonly IHistoricViewProvider factory;

	public HistoricModelProvider(IHistoricViewProvider factory)
	{
		if (factory == null)
		{
			throw new ArgumentNullException(nameof(factory), "Must provide a valid factory");
		}

		this.factory = factory;
	}

	public virtual IEnumerable<Type> AllowedSpecifierTypes => new List<Type> { typeof(HistoricSpecifier) };

	public virtual Type ProducibleModelType => typeof(IHistoricView);

	public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
	{
		var ar = BeginCreate(modelSpecifier, modelContext, callbackAr => { }, null);
		return EndCreate(ar);
	}

	public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state)
	{
		AsyncResult<IModel> ar;

		string modelPath;
		var specifier = modelSpecifier as HistoricSpecifier;
		if (specifier == null)
		{
			throw new InvalidOperationException("Need HistoricSpecifier for this model creation");
		}

		ar = new AsyncResult<IModel>(callback, state);
		// This matches the edit provider's path except for the last segment. An identification of
		// 7 gives "/Objects/HistoricSet/7/Historic/NonEdit".
		modelPath = $"/Objects/HistoricSet/{specifier.SystemIdentification}/Historic/NonEdit";
		factory.BeginGetHistoricView(modelPath, modelContext, specifier.SystemIdentification,
			callbackResult =>
			{
				var model = factory.EndGetHistoricView(callbackResult);
				ar.SetAsCompleted(model, null, true);
			}, ar);
		return ar;
	}

	public IModel EndCreate(IAsyncResult ar)
	{
		return ((AsyncResult<IModel>)ar).EndInvoke();
	}
}

/// <summary>
/// Model Provider to create Offline Device Edit Model
/// </summary>
public class OfflineDeviceEditModelProvider : IModelProvider
{
	private readonly IOfflineDeviceEditViewProvider _factory;

	public OfflineDeviceEditModelProvider(IOfflineDeviceEditViewProvider offlineDeviceEditViewFactory)
	{
		if (offlineDeviceEditViewFactory == null)
		{
			throw new ArgumentNullException("offlineDeviceEditViewFactory");
		}
		_factory = offlineDeviceEditViewFactory;
	}

	public virtual IEnumerable<Type> AllowedSpecifierTypes => new List<Type>() { typeof(DeviceSpecifier) };

	public virtual Type ProducibleModelType => typeof(IOfflineDeviceEditView);

	public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
	{
		var ar = BeginCreate(modelSpecifier, modelContext, callbackAr => { }, null);
		return EndCreate(ar);
	}

	public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state)
	{
		AsyncResult<IModel> asyncResult;
		string modelPath;
		DeviceSpecifier deviceSpecifier;
		// The result object is created before the type check, so a wrong specifier throws and that
		// object is left unused.
		asyncResult = new AsyncResult<IModel>(callback, state);
		deviceSpecifier = modelSpecifier as DeviceSpecifier;
		if (deviceSpecifier == null)
		{
			throw new InvalidOperationException("DeviceSpecifier required to create this model");
		}
		modelPath = $"/Objects/DeviceSet/{deviceSpecifier.SystemIdentification}/Offline/Edit";
		// CreateCb is a method, not a closure, so it has no captured result to use. It gets the
		// result back through AsyncState, which is why asyncResult must be passed here as the
		// state argument.
		_factory.BeginGetOfflineDeviceEditView(modelPath, modelContext, deviceSpecifier.SystemIdentification, CreateCb, asyncResult);
		return asyncResult;
	}

	private void CreateCb(IAsyncResult ar)
	{
		// This cast depends on the provider handing back, in ar.AsyncState, the state that
		// BeginCreate supplied.
		var result = (AsyncResult<IModel>)ar.AsyncState;
		var model = _factory.EndGetOfflineDeviceEditView(ar);
		result.SetAsCompleted(model, null, true);
	}

	public IModel EndCreate(IAsyncResult ar)
	{
		return ((AsyncResult<IModel>) ar).EndInvoke();
	}
}
