/*
 * Produces online device edit views for callers, either asynchronously through Begin and End or
 * synchronously through GetOnlineDeviceEditView. Each Begin call constructs a new
 * OnlineDeviceEditView from the shared collaborators held in fields, together with the caller's
 * unique id, model context and system id. It then starts the view's initialization, naming
 * initializeEnd as the callback. initializeEnd completes the caller's AsyncResult with the view
 * when initialization returns true, and with null otherwise. End then extracts that outcome.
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
/// Creates and initializes online device edit views.
/// </summary>
public class OnlineDeviceEditProvider : IOnlineDeviceEditViewProvider
{
    /// <summary>
    /// These are written once in the constructor and never changed, so concurrent requests share
    /// the same dependencies but no per-request data.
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
    public OnlineDeviceEditProvider(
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
        // No argument is checked; each reference is kept exactly as given and handed unchanged to
        // every view built later.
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

    public IOnlineDeviceEditView GetOnlineDeviceEditView(string uniqueId, IModelContext modelContext, SystemId systemUid)
    {
        // Runs Begin with a do-nothing callback and null state, then immediately calls End on the
        // returned IAsyncResult and returns its value.
        IAsyncResult asyncResult = this.BeginGetOnlineDeviceEditView(uniqueId, modelContext, systemUid, completed => { }, null);
        return this.EndGetOnlineDeviceEditView(asyncResult);
    }

    public IAsyncResult BeginGetOnlineDeviceEditView(string uniqueId, IModelContext modelContext, SystemId systemUid, AsyncCallback askCallback, object state)
    {
        // The caller's handle for the whole request: it keeps the caller's callback and state and
        // is completed from initializeEnd.
        AsyncResult<IOnlineDeviceEditView> asyncResult =
            new AsyncResult<IOnlineDeviceEditView>(askCallback, state);

        // Built anew on each call; views are not cached or shared between requests.
        IOnlineDeviceEditView onlineDeviceEditView = new OnlineDeviceEditView(uniqueId, activityManager,
            _topLevelFunctionalGroupFactory, _parameterFactory, _blockFactory, logger,
            subscriptionActivityManager, modelContext, _baseTFactory, _uidResultConverter, _imageFactory, _actionFactory,
            _ddTemplateFactory, _unitRelationFactory, _refreshRelationFactory, systemUid);

        // initializeEnd sees only the IAsyncResult of the initialization, so the view and the
        // pending request are bundled into its async state here. The tuple type must stay
        // identical to the one cast in initializeEnd.
        onlineDeviceEditView.BeginInitialize(this.initializeEnd, new Tuple<IOnlineDeviceEditView, AsyncResult<IOnlineDeviceEditView>>(onlineDeviceEditView, asyncResult));

        // Handed back before initialization is known to have finished.
        return asyncResult;
    }

    private void initializeEnd(IAsyncResult iasyncResult)
    {
        // Recovers the view and the request bundled in Begin. Any other state type throws
        // InvalidCastException on this cast.
        Tuple<IOnlineDeviceEditView, AsyncResult<IOnlineDeviceEditView>> state = (Tuple<IOnlineDeviceEditView, AsyncResult<IOnlineDeviceEditView>>)iasyncResult.AsyncState;

        // The boolean from EndInitialize selects the outcome. True completes the request with the
        // initialized view.
        if (state.Item1.EndInitialize(iasyncResult))
        {
            state.Item2.SetAsCompleted(state.Item1, null, false);
        }
        else
        {
            // False still completes the request, carrying null so that no partly initialized view
            // is handed out.
            state.Item2.SetAsCompleted(null, null, false);
        }
    }

    public IOnlineDeviceEditView EndGetOnlineDeviceEditView(IAsyncResult asyncResult)
    {
        // Works only with the IAsyncResult from BeginGetOnlineDeviceEditView. A foreign
        // implementation makes the cast throw InvalidCastException.
        return ((AsyncResult<IOnlineDeviceEditView>)asyncResult).EndInvoke();
    }
} 
