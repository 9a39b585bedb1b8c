/*
 * Builds offline device edit views on request and hands them back through a begin/end asynchronous
 * pattern. Each call to BeginGetOfflineDeviceEditView creates a new OfflineDeviceEditView from the
 * thirteen stored collaborators plus the caller's unique id, model context and system id, then
 * starts that view's own initialization. When initialization calls back into initializeEnd, the
 * caller's AsyncResult is completed with the view, or with null if initialization returned false.
 * GetOfflineDeviceEditView is a synchronous wrapper that pairs Begin with End on one result
 * object.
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
/// Creates and initializes offline device edit views.
/// </summary>
public class OfflineDeviceEditProvider : IOfflineDeviceEditViewProvider
{
    /// <summary>
    /// These are set once in the constructor and only read afterwards, so a single provider can
    /// serve any number of requests without keeping per-request state.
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
    private readonly IUnitRelationFactory _unitRelationFactory;
    private readonly IRefreshRelationFactory _refreshRelationFactory;
    private readonly IImageFactory _imageFactory;
    private readonly IDdTemplateFactory _ddTemplateFactory;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="activityManager">activity manager instance</param>
    /// <param name="subscriptionActivityManager">subscription activity manager instance</param>
    /// <param name="blockFactory">block instance factory</param>
    /// <param name="logger">logger instance</param>
    /// <param name="topLevelFunctionalGroupFactory">toplevelfunctionalgroup instance factory</param>
    /// <param name="parameterFactory">'parameter instance' factory</param>
    /// <param name="baseTFactory">'basic string instance' factory</param>
    /// <param name="uidResultConverter">uid result converted instance</param>
    /// <param name="imageFactory">image instance factory</param>
    /// <param name="actionFactory">action instance factory</param>
    /// <param name="ddTemplateFactory">dd template instance factory</param> 
    public OfflineDeviceEditProvider(
                                IActivityManager activityManager,
                                ISubscriptionActivityManager subscriptionActivityManager,
                                IBlockFactory blockFactory,
                                ILogger logger,
                                ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory,
                                IParameterFactory parameterFactory,
                                IBaseTFactory baseTFactory,
                                IUidResultConverter uidResultConverter,
                                IImageFactory imageFactory,
                                IActionFactory actionFactory,
                                IDdTemplateFactory ddTemplateFactory,
                                IUnitRelationFactory unitRelationFactory,
                                IRefreshRelationFactory refreshRelationFactory)
    {
        // Each argument is stored as is, without a null check, and is passed on to every view this
        // provider builds.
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

    /// <summary>
    /// Starts the request with an empty callback and null state, then passes the same IAsyncResult
    /// straight to the End method and returns what it yields.
    /// </summary>
    public IOfflineDeviceEditView GetOfflineDeviceEditView(
        string uniqueId,
        IModelContext modelContext,
        SystemId systemUid)
    {
        IAsyncResult asyncResult = this.BeginGetOfflineDeviceEditView(uniqueId, modelContext,
        systemUid, completed => { }, null);
        return this.EndGetOfflineDeviceEditView(asyncResult);
    }

    public IAsyncResult BeginGetOfflineDeviceEditView(
        string uniqueId,
        IModelContext modelContext,
        SystemId systemUid,
        AsyncCallback askCallback,
        object state)
    {
        // This is the object the caller receives, and initializeEnd completes it later. It carries
        // the caller's callback and state, and it has to exist before initialization starts.
        AsyncResult<IOfflineDeviceEditView> asyncResult =
            new AsyncResult<IOfflineDeviceEditView>(askCallback, state);

        // Nothing is cached. Two calls with the same unique id produce two separate views, each
        // initialized on its own.
        IOfflineDeviceEditView offlineDeviceEditView = new OfflineDeviceEditView(uniqueId, activityManager,
            _topLevelFunctionalGroupFactory, _parameterFactory, _blockFactory, logger,
            subscriptionActivityManager, modelContext, _baseTFactory, _uidResultConverter, _imageFactory, _actionFactory,
            _ddTemplateFactory, _unitRelationFactory, _refreshRelationFactory, systemUid);

        // The view and the caller's AsyncResult travel together as the async state of the
        // initialization, which is how initializeEnd finds both. The tuple type here must match
        // the cast in initializeEnd exactly.
        offlineDeviceEditView.BeginInitialize(this.initializeEnd, new Tuple<IOfflineDeviceEditView, AsyncResult<IOfflineDeviceEditView>>(offlineDeviceEditView, asyncResult));

        // Returned without waiting for initialization. Completion is signalled later on this
        // object from initializeEnd.
        return asyncResult;
    }

    private void initializeEnd(IAsyncResult iasyncResult)
    {
        // Unpacks the pair built in Begin. A state of any other type makes this cast throw
        // InvalidCastException.
        Tuple<IOfflineDeviceEditView, AsyncResult<IOfflineDeviceEditView>> state = (Tuple<IOfflineDeviceEditView, AsyncResult<IOfflineDeviceEditView>>)iasyncResult.AsyncState;

        // EndInitialize closes the view's initialization using the same IAsyncResult. A true
        // result completes the caller's request with the view itself.
        if (state.Item1.EndInitialize(iasyncResult))
        {
            state.Item2.SetAsCompleted(state.Item1, null, false);
        }
        else
        {
            // A false result still marks the request complete, but with null in place of a view.
            state.Item2.SetAsCompleted(null, null, false);
        }
    }

    public IOfflineDeviceEditView EndGetOfflineDeviceEditView(IAsyncResult asyncResult)
    {
        // Only an IAsyncResult returned by the matching Begin method works here. Any other
        // implementation fails the cast with InvalidCastException.
        return ((AsyncResult<IOfflineDeviceEditView>)asyncResult).EndInvoke();
    }
} // class OfflineDeviceEditProvider
