/*
 * Supplies online device views through an asynchronous begin/end pair and a synchronous wrapper
 * built on it. Each Begin call creates a new OnlineDevice object from the shared collaborators
 * plus the caller's unique id, model context and system id. It then starts that object's
 * initialization with initializeEnd as the callback, carrying the object and the caller's
 * AsyncResult together as state. initializeEnd completes the AsyncResult with the object on
 * success, or with null when initialization returns false.
 */
using System;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Status.Serializer;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;

/// <summary>
/// Creates and initializes online device views.
/// </summary>
public class OnlineDeviceViewProvider : IOnlineDeviceViewProvider
{
    /// <summary>
    /// Assigned once by the constructor and only read afterwards, so one provider instance serves
    /// every request with the same collaborators.
    /// </summary>
    private readonly IActivityManager activityManager;
    private readonly ISubscriptionActivityManager subscriptionActivityManager;
    private readonly ILogger logger;
    private readonly ITopLevelFunctionalGroupFactory _topLevelFunctionalGroupFactory;
    private readonly IParameterFactory _parameterFactory;
    private readonly IBlockFactory _blockFactory;
    private readonly IBaseTFactory _baseTFactory;
    private readonly IUidResultConverter _uidResultConverter;
    private readonly IActionFactory _actionFactory;
    private readonly IImageFactory _imageFactory;
    private readonly IUnitRelationFactory _unitRelationFactory;
    private readonly IRefreshRelationFactory _refreshRelationFactory;
    private readonly IDdTemplateFactory _ddTemplateFactory;
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="topLevelFunctionalGroupFactory">toplevelfunctionalgroup instance factory</param>
    /// <param name="parameterFactory">'parameter instance' factory</param>
    /// <param name="blockFactory">block instance factory</param>
    /// <param name="logger">the logger instance</param>
    /// <param name="subscriptionActivityManager">subscription activity manager instance</param>
    /// <param name="baseTFactory">'basic string instance' factory</param>
    /// <param name="actionFactory">action instance factory</param>
    /// <param name="uidResultConverter">uid result converted instance</param>
    /// <param name="imageFactory">image instance factory</param>
    /// <param name="ddTemplateFactory">dd template factory</param>           
    public OnlineDeviceViewProvider(
                                IActivityManager activityManager,
                                ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory,
                                IParameterFactory parameterFactory,
                                IBlockFactory blockFactory,
                                ILogger logger,
                                ISubscriptionActivityManager subscriptionActivityManager,
                                IBaseTFactory baseTFactory,
                                IUidResultConverter uidResultConverter,
                                IImageFactory imageFactory,
                                IActionFactory actionFactory,
                                IDdTemplateFactory ddTemplateFactory,
                                IUnitRelationFactory unitRelationFactory,
                                IRefreshRelationFactory refreshRelationFactory
                                )
    {
        // References are stored without checks or copies and passed unchanged into each object
        // built later.
        this.activityManager = activityManager;
        this.subscriptionActivityManager = subscriptionActivityManager;
        this.logger = logger;
        this._topLevelFunctionalGroupFactory = topLevelFunctionalGroupFactory;
        this._parameterFactory = parameterFactory;
        this._blockFactory = blockFactory;
        this._baseTFactory = baseTFactory;
        this._uidResultConverter = uidResultConverter;
        this._actionFactory = actionFactory;
        this._unitRelationFactory = unitRelationFactory;
        this._refreshRelationFactory = refreshRelationFactory;
        this._imageFactory = imageFactory;
        this._ddTemplateFactory = ddTemplateFactory;
    }

    public IOnlineDeviceView GetOnlineDeviceView(string uniqueId, IModelContext modelContext, SystemId systemUid)
    {
        // Blocking variant: it starts the request with an empty callback and null state, and
        // returns what End produces for that same result.
        IAsyncResult asyncResult = this.BeginGetOnlineDeviceView(uniqueId, modelContext, systemUid, completed => { }, null);
        return this.EndGetOnlineDeviceView(asyncResult);
    }

    public IAsyncResult BeginGetOnlineDeviceView(string uniqueId, IModelContext modelContext, SystemId systemUid, AsyncCallback askCallback, object state)
    {
        // Returned to the caller and completed from initializeEnd. It keeps the caller's callback
        // and state for that completion.
        AsyncResult<IOnlineDeviceView> asyncResult =
            new AsyncResult<IOnlineDeviceView>(askCallback, state);

        // The object built here is an OnlineDevice, used through IOnlineDeviceView. A new one is
        // created on every call.
        IOnlineDeviceView onlineDeviceView = new OnlineDevice(uniqueId, activityManager,
            _topLevelFunctionalGroupFactory, _parameterFactory, _blockFactory, logger,
            subscriptionActivityManager, modelContext, _baseTFactory, _uidResultConverter, _imageFactory, _actionFactory,
            _ddTemplateFactory, _unitRelationFactory, _refreshRelationFactory ,systemUid);

        // The object and the pending request are passed together as the initialization's async
        // state so initializeEnd can reach both. The tuple type must match the cast in
        // initializeEnd.
        onlineDeviceView.BeginInitialize(this.initializeEnd, new Tuple<IOnlineDeviceView, AsyncResult<IOnlineDeviceView>>(onlineDeviceView, asyncResult));

        // Returned immediately; the result is supplied once initializeEnd completes this object.
        return asyncResult;
    }

    private void initializeEnd(IAsyncResult iasyncResult)
    {
        // Unpacks the object and the pending request. Any other state type throws
        // InvalidCastException on this cast.
        Tuple<IOnlineDeviceView, AsyncResult<IOnlineDeviceView>> state = (Tuple<IOnlineDeviceView, AsyncResult<IOnlineDeviceView>>)iasyncResult.AsyncState;

        // A true result from EndInitialize completes the request with the initialized object.
        if (state.Item1.EndInitialize(iasyncResult))
        {
            state.Item2.SetAsCompleted(state.Item1, null, false);
        }
        else
        {
            // On false, the request is still completed, with null as its result.
            state.Item2.SetAsCompleted(null, null, false);
        }
    }

    public IOnlineDeviceView EndGetOnlineDeviceView(IAsyncResult asyncResult)
    {
        // Expects the IAsyncResult returned by BeginGetOnlineDeviceView. Any other implementation
        // throws InvalidCastException on the cast.
        return ((AsyncResult<IOnlineDeviceView>)asyncResult).EndInvoke();
    }
} // class OnlineDeviceViewProvider
