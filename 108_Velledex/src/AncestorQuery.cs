using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using System.Diagnostics;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

public class AncestorQuery
{
    private readonly List<DdItemReferenceIdentifier> editPaths;
    private readonly CallContext callContext;
    private readonly IConfigurationManager connectionManager;
    private readonly ILogger logger;
    private int resultsArrived;

    private AsyncResult<List<GetParameterAncestorResult>> result;
    private object locker = new object();
    private readonly List<GetParameterAncestorResult> ancestorResults = new List<GetParameterAncestorResult>();

    public AncestorQuery(List<DdItemReferenceIdentifier> editPaths, CallContext callContext,
        IConfigurationManager connectionManager, ILogger logger)
    {
        this.editPaths = editPaths;
        this.callContext = callContext;
        this.connectionManager = connectionManager;
        this.logger = logger;
    }

    public IAsyncResult BeginGetAncestors(AsyncCallback callback, object state)
    {
        // Clearing here and resetting the count lets the same instance run again.
        ancestorResults.Clear();
        resultsArrived = 0;
        result = new AsyncResult<List<GetParameterAncestorResult>>(callback, state);
        // With no edit paths the result completes synchronously with an empty list and no
        // configuration call is made.
        var editPath = this.editPaths.FirstOrDefault();
        if (editPath != null)
            this.StartGetParameterAncestorAsync(editPath, 1);
        else
            this.result.SetAsCompleted(new List<GetParameterAncestorResult>(), null, true);
        return result;
    }

    /// <summary>
    /// Begins to retrieve the ancestor of the member from configuration that the editpath represents.
    /// </summary>
    /// <remarks>
    /// Invokes GetParameterAncestor on configuration using API BeginGetParameterAncestor.
    /// </remarks>
    /// <param name="editPath">EditPath to retrieve the ancestor of the Member.</param>
    /// <param name="index">Index of the next editPath to process.</param>
    private void StartGetParameterAncestorAsync(DdItemReferenceIdentifier editPath, int index)
    {
        var request = new GetParameterAncestorSpecifier(connectionManager.Identifier, editPath, connectionManager.GetWorkspaceHandle(WorkspaceId.Edit), callContext);
        this.connectionManager.BeginGetParameterAncestor(request, this.ReadGetParameterAncestor, index);
    }

    /// <summary>
    /// Callback that is invoked to process ancestors retrieved from configuration. 
    /// Once the ancestors are retrieved for all paths, the async result is set as 
    /// completed.
    /// </summary>
    /// <remarks>
    /// Invokes ProcessAncestor(int, GetParameterAncestorResult).
    /// </remarks>
    /// <param name="ancestorResult">GetParameterAncestorResult object from configuration.</param>
    /// <param name="index">Index of the next editPath to process.</param>
    private void ProcessAncestor(int index, GetParameterAncestorResult ancestorResult)
    {
        lock (locker)
        {
            // Results are stored in arrival order, which matches the path order because requests
            // never overlap.
            ancestorResults.Add(ancestorResult);
            resultsArrived++;
            // Completion is decided by count, not by position, so every edit path yields exactly
            // one result, including a failure placeholder.
            if (resultsArrived == this.editPaths.Count())
            {
                SetAsynResult();
                return;
            }
        }
        // This runs outside the lock so the next request is not started while the lock is held.
        try
        {
            // Paths are requested one at a time: the next request starts only after the previous
            // result arrives. With three paths, results for 0, 1 and 2 arrive in order and the
            // third completes the query.
            StartGetParameterAncestorAsync(this.editPaths[index], index + 1);
        }
        catch (Exception e)
        {
            LogEntry logEntry = new LogEntry(e.Message, TraceEventType.Error);
            this.logger.Log(logEntry);
            // A failed request still adds a result with an error status, so the count still
            // reaches the number of paths and the query completes; the recursion then moves on to
            // the following path.
            ProcessAncestor(index + 1, new GetParameterAncestorResult(new Velledex.CCS.Common.Status.Status("Exception while processing edit paths", StatusType.Error, false), null));
        }
    }

    /// <summary>
    /// Callback to retrieve ancestors of member from config.
    /// </summary>
    /// <param name="ar">AsyncResult returned from  configuration.</param>
    private void ReadGetParameterAncestor(IAsyncResult ar)
    {
        // AsyncState carries the index of the next path, set when the request was started.
        int index = (int)ar.AsyncState;
        var getParameterAncestorResult = connectionManager.EndGetParameterAncestor(ar);
        ProcessAncestor(index, getParameterAncestorResult);
    }

    /// <summary>
    /// Sets the async result as complete with the list of 
    /// GetParameterAncestorResult retrieved from configuration.
    /// </summary>
    private void SetAsynResult()
    {
        // The list passed here is the same instance the class keeps and clears at the next start.
        result.SetAsCompleted(ancestorResults, null, false);
    }

    public List<GetParameterAncestorResult> EndGetAncestors(IAsyncResult ar)
    {
        return ((AsyncResult<List<GetParameterAncestorResult>>)ar).EndInvoke();
    }

}
