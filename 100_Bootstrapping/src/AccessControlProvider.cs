/*
 * Builds an access-control object for a path by creating an EditModeNode with this provider's
 * shared managers, logger and parameter factory, then initializing it asynchronously.
 * BeginGetAccessControl starts the initialization and hands back an AsyncResult, which
 * CreateCallback completes once the node's EndInitialize reports. GetAccessControl wraps the
 * Begin/End pair as one blocking call.
 */
using System;

using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;

public class AccessControlProvider : IAccessControlProvider
{
    private readonly IActivityManager _activityManager;
    private readonly ISubscriptionActivityManager _subscriptionActivityManager;
    private readonly ILogger _logger;

    private readonly IParameterFactory _deviceParameterFactory;

    public AccessControlProvider(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IParameterFactory deviceParameterFactory)
    {
        this._activityManager = activityManager;
        this._subscriptionActivityManager = subscriptionActivityManager;
        this._logger = logger;
        this._deviceParameterFactory = deviceParameterFactory;
    }

    public IAccessControl GetAccessControl(string path, IModelContext modelContext, Velledex.CCS.Common.Data.SystemId modelContextSystemId)
    {
        // The callback does nothing because the value is read through EndGetAccessControl on the
        // returned result.
        IAsyncResult ar = BeginGetAccessControl(path, modelContext, modelContextSystemId, (result) => { }, null);
        return EndGetAccessControl(ar);
    }

    public IAsyncResult BeginGetAccessControl(string path, IModelContext modelContext, Velledex.CCS.Common.Data.SystemId modelContextSystemId, AsyncCallback callback, object state)
    {
        var asyncResult = new Velledex.CCS.Common.Async.AsyncResult<IAccessControl>(callback, state);

        var accessControl = new EditModeNode(path, this._activityManager, this._subscriptionActivityManager, this._logger, modelContext, this._deviceParameterFactory, modelContextSystemId);

        // The tuple passed as async state carries both the node and the pending result.
        // CreateCallback is a single instance method shared by every request, and this is how it
        // knows which node to end and which result to complete.
        accessControl.BeginInitialize(CreateCallback, new System.Tuple<IAccessControl, Velledex.CCS.Common.Async.AsyncResult<IAccessControl>>(accessControl, asyncResult));

        return asyncResult;
    }

    private void CreateCallback(IAsyncResult ar)
    {
        var accessControlCallback = (System.Tuple<IAccessControl, Velledex.CCS.Common.Async.AsyncResult<IAccessControl>>)ar.AsyncState;

        // When initialization returns false, the caller receives a null access control instead of
        // an exception.
        if (accessControlCallback.Item1.EndInitialize(ar))
        {
            accessControlCallback.Item2.SetAsCompleted(accessControlCallback.Item1, null, false);
        }
        else
        {
            accessControlCallback.Item2.SetAsCompleted(null, null, false);
        }
    }

    public IAccessControl EndGetAccessControl(IAsyncResult ar)
    {
        // The cast means the argument must be the object returned by BeginGetAccessControl; any
        // other IAsyncResult throws InvalidCastException.
        var asyncResult = (Velledex.CCS.Common.Async.AsyncResult<IAccessControl>)ar;
        return asyncResult.EndInvoke();
    }
}
