/*
 * Creates offline device views and delivers them asynchronously, with a blocking convenience
 * method on top. BeginGetOfflineDeviceView builds one OfflineDeviceView per call from the stored
 * factories, logger and activity managers, together with the caller's unique id, model context and
 * system id. It then starts the view's initialization with initializeEnd as the callback.
 * initializeEnd turns the boolean outcome of that initialization into the completion of the
 * caller's AsyncResult, with the view or with null. EndGetOfflineDeviceView reads the result back,
 * and GetOfflineDeviceView chains Begin and End.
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
/// Creates and initializes offline device views.
/// </summary>
public class OfflineDeviceViewProvider : IOfflineDeviceViewProvider
{
    /// <summary>
    /// Only the constructor writes these fields. Every view created by this provider therefore
    /// shares the same collaborator instances.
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
    /// <param name="activityManager">activity manager instance</param>
    /// <param name="actionFactory">action instance factory</param>
    /// <param name="imageFactory">image instance factory</param>
    /// <param name="subscriptionActivityManager">subscription activity manager instance</param>
    /// <param name="blockFactory">block instance factory</param>
    /// <param name="logger">the logger instance</param>
    /// <param name="topLevelFunctionalGroupFactory">toplevelfunctionalgroup instance factory</param>
    /// <param name="parameterFactory">'parameter instance' factory</param>
    /// <param name="baseTFactory">'basic string instance' factory</param>
    /// <param name="uidResultConverter">uid result converted instance</param>
    /// <param name="ddTemplateFactory">dd template factory</param>
    public OfflineDeviceViewProvider(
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
        // The assignments take no copies and do no validation; whatever is passed in, including
        // null, is what the views receive.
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

    public IOfflineDeviceView GetOfflineDeviceView(string uniqueId, IModelContext modelContext, SystemId systemUid)
    {
        // Synchronous form: it gives Begin an empty callback and null state, and returns the value
        // End produces for that same result.
        IAsyncResult askResult = this.BeginGetOfflineDeviceView(uniqueId, modelContext, systemUid, completed => { }, null);
        return this.EndGetOfflineDeviceView(askResult);
    }

    public IAsyncResult BeginGetOfflineDeviceView(string uniqueId, IModelContext modelContext, SystemId systemUid, AsyncCallback askCallback, object state)
    {
        // Wraps the caller's callback and state. This same object is returned to the caller and
        // later completed from initializeEnd.
        AsyncResult<IOfflineDeviceView> asyncResult =
            new AsyncResult<IOfflineDeviceView>(askCallback, state);

        // A fresh view per request, so no view is reused across calls even for an identical unique
        // id.
        IOfflineDeviceView offlineDeviceView = new OfflineDeviceView(uniqueId, activityManager,
            _topLevelFunctionalGroupFactory, _parameterFactory, _blockFactory, logger,
            subscriptionActivityManager, modelContext, _baseTFactory, _uidResultConverter, _imageFactory, _actionFactory,
            _ddTemplateFactory, _unitRelationFactory, _refreshRelationFactory ,systemUid);

        // Packs the view with the caller's AsyncResult as the initialization's async state, since
        // initializeEnd receives only an IAsyncResult. Changing this tuple type requires the same
        // change to the cast in initializeEnd.
        offlineDeviceView.BeginInitialize(this.initializeEnd, new Tuple<IOfflineDeviceView, AsyncResult<IOfflineDeviceView>>(offlineDeviceView, asyncResult));

        // Goes back to the caller right away; the view only becomes available once initializeEnd
        // has completed this object.
        return asyncResult;
    }

    private void initializeEnd(IAsyncResult iasyncResult)
    {
        // Gets back the view and the pending request. State of any other type throws
        // InvalidCastException on this cast.
        Tuple<IOfflineDeviceView, AsyncResult<IOfflineDeviceView>> state = (Tuple<IOfflineDeviceView, AsyncResult<IOfflineDeviceView>>)iasyncResult.AsyncState;

        // The view itself decides success through EndInitialize. On true, the caller's request
        // completes with that view.
        if (state.Item1.EndInitialize(iasyncResult))
        {
            state.Item2.SetAsCompleted(state.Item1, null, false);
        }
        else
        {
            // On false, the request is completed anyway, but its result is null instead of a view.
            state.Item2.SetAsCompleted(null, null, false);
        }
    }

    public IOfflineDeviceView EndGetOfflineDeviceView(IAsyncResult asyncResult)
    {
        // The cast requires the IAsyncResult created by BeginGetOfflineDeviceView. Any other
        // implementation throws InvalidCastException.
        return ((AsyncResult<IOfflineDeviceView>)asyncResult).EndInvoke();
    }
} 
