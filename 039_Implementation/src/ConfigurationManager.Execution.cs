/*
 * Runs configuration operations on a thread pool behind a Begin/End asynchronous pattern. Each
 * Begin method checks its input and registers an AsyncResult in pendingResults under the
 * specifier. It then builds a child call context with one extra trace id, creates a call handle
 * and queues a work item that carries the caller's delegates. In the workspace path the operation
 * is itself asynchronous and finishes in ExecuteCallback; in the handle path it runs synchronously
 * inside the work item. Both paths pause dynamic variable polling while the operation runs, turn
 * exceptions into a result through the doOnException delegate, and hand that result to
 * CompletePending keyed by the specifier.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Implementation.Events;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Fdi.Core;
using ConfigurationStatus = Velledex.CCS.Fdi.Core.ConfigurationStatus;

namespace Velledex.CCS.Configuration.Implementation;

public partial class ConfigurationManager : IConfigurationManager, IDisposable
{
    /// <summary>
    /// Use this variant when doOnExecute only starts an operation. It receives ExecuteCallback and
    /// a state tuple, and the IAsyncResult it later passes to that callback must carry the tuple as
    /// AsyncState, because ExecuteCallback reads the latency item and container back from there.
    /// The returned object is the one registered in pendingResults, so it exists before any
    /// completion can arrive.
    /// </summary>
    private IAsyncResult BeginExecuteInWorkspace<TIn, TOut>(TIn specifier, IWorkspace workspace,
                                                 AsyncCallback callback, object state,
                                                 Func<Status, TOut> doOnException,
                                                 Func<TIn, CallHandleContext, AsyncCallback, object, IAsyncResult> doOnExecute,
                                                 Func<IAsyncResult, TOut> doOnCallback,
                                                 string name, string call)
        where TIn : class, ISpecifier
        where TOut : class
    {
        // Disposal, the specifier and the callback are checked before anything is registered, so
        // these failures throw on the caller's thread.
        if (isDisposed)
            throw new ObjectDisposedException("ConfigurationManager");
        if (specifier == null)
            throw new ArgumentNullException("specifier");
        if (callback == null)
            throw new ArgumentNullException("callback");

        var result = new AsyncResult<TOut>(callback, state);
        lock (pendingResults)
        {
            // Track the async operation prior to the workspace execute; otherwise we're possibly at the mercy of callback signaling
            pendingResults.Add(specifier, result);
        }

        if (workspace == null)
            throw new ArgumentNullException("workspace");

        // Utilize parent call context; add to it for various tracing
        var traceIds = new List<string>(specifier.Context.GetTraceIds())
            {
                string.Format("FDI:{0}:{1}", name, Guid.NewGuid())
            };

        // The child context copies user, language and max age from the specifier's context and
        // extends its trace ids with one new tag. For example, a name of "GetChildren" adds
        // "FDI:GetChildren:" followed by a fresh GUID, so every call gets a distinct id.
        var newContext = new CallContext(specifier.Context.UserContext, specifier.Context.LanguageName,
                                            specifier.Context.MaxAge, traceIds);
        
        // The handle is created against the given workspace under the child context;
        // ExecuteCallback destroys it once the operation reports back.
        var callHandle = callContextManager.CreateCallContext(workspace, newContext, name);

        var container = new ExecutionState<TIn, TOut>(specifier, doOnException, doOnExecute, doOnCallback,
                                                        callHandle, name, call);

        // The thread pool later passes the container to ExecuteWorkItem as its untyped state
        // argument.
        var work = new WorkItemContext(systemId, newContext, ExecuteWorkItem<TIn, TOut>, container, name);

        threadPool.QueueUserWorkItem(work);

        // Returns before the work item has run, so the caller learns the outcome only through the
        // callback or the End method.
        return result;
   }

    /// <summary>
    /// Use this variant when doOnExecute returns its result directly. The workspace is looked up
    /// from the handle through workspaceDirector, and the whole operation runs inside
    /// ExecuteWorkItemWithHandle on a pool thread.
    /// </summary>
    private IAsyncResult BeginExecuteWithHandle<TIn, TOut>(TIn specifier, WorkspaceIdentifier.WorkspaceHandle workspaceHandle,
                                                 AsyncCallback callback, object state,
                                                 Func<Status, TOut> doOnException,
                                                 Func<TIn, CallHandleContext, TOut> doOnExecute,
                                                 string name, string call)
        where TIn : class, ISpecifier
        where TOut : class
    {
        if (isDisposed)
            throw new ObjectDisposedException("ConfigurationManager");
        if (specifier == null)
            throw new ArgumentNullException("specifier");
        if (callback == null)
            throw new ArgumentNullException("callback");

        var result = new AsyncResult<TOut>(callback, state);

        lock (pendingResults)
        {
            // Track the async operation prior to the workspace execute; otherwise we're possibly at the mercy of callback signaling
            pendingResults.Add(specifier, result);
        }

        if (workspaceHandle == null)
            throw new ArgumentNullException("workspaceHandle");
        // A null context is reported under the parameter name "specifier", because the context
        // belongs to the specifier.
        if (specifier.Context == null)
            throw new ArgumentNullException("specifier");

        // Utilize parent call context; add to it for various tracing
        var traceIds = new List<string>(specifier.Context.GetTraceIds())
                           {
                               string.Format("FDI:{0}:{1}", name, Guid.NewGuid())
                           };

        var newContext = new CallContext(specifier.Context.UserContext, specifier.Context.LanguageName,
                                            specifier.Context.MaxAge, traceIds);

        var callHandle = callContextManager.CreateCallContext(workspaceDirector.GetWorkspace(workspaceHandle), 
                                                                newContext, name);

        var container = new AsyncExecutionState<TIn, TOut>(specifier, doOnException, doOnExecute,
                                                        callHandle, name, call);

        // Pairs the container with ExecuteWorkItemWithHandle, which expects an AsyncExecutionState
        // of the same type arguments.
        var work = new WorkItemContext(systemId, newContext, ExecuteWorkItemWithHandle<TIn, TOut>, container, name);

        threadPool.QueueUserWorkItem(work);

        return result;
    }

    /// <summary>
    /// Starts a workspace-path operation on a pool thread. If the state is not the expected
    /// container, it only logs: no pending result is completed and polling is not paused.
    /// </summary>
    private void ExecuteWorkItem<TIn, TOut>(object state)
        where TIn : class, ISpecifier
        where TOut : class
    {
        var container = state as ExecutionState<TIn, TOut>;
        if (container != null)
        {
            try
            {
                // Polling stays paused until the operation ends. ExecuteCallback resumes it after
                // a normal completion, and the catch blocks below resume it when starting the
                // operation throws.
                dynamicVariableScheduler.PausePolling();

                // The latency item starts here and is stopped in ExecuteCallback, so the recorded
                // time spans from the start of the operation to its callback.
                var li = new LatencyItem();
                li.Start();

                var tuple = new Tuple<LatencyItem, ExecutionState<TIn, TOut>>(li, container);

                // Only starts the operation; on success, the result is built and delivered in
                // ExecuteCallback.
                container.DoOnExecute(container.Specifier, container.CallHandle, ExecuteCallback<TIn, TOut>, tuple);
            }
            catch (StatusException se)
            {
                var message = new LogEntry(string.Format("Execute [{0}] ended unsuccessfully with StatusException.",
                                                         container.Name),
                                           new List<string> { "General", "ConfigurationManager" },
                                           null, TraceEventType.Error);
                message.ExtendedProperties.Add("Status", se.Status);
                message.ExtendedProperties.Add("Exception", se);

                logger.Log(message);

                // DoOnException turns the status into a TOut, so the caller receives a result
                // object, not the exception.
                var ret = container.DoOnException(se.Status);
                // When starting the operation throws, this block completes the pending result and
                // resumes polling itself, pairing with the PausePolling above.
                CompletePending(container.Specifier, ret);
                dynamicVariableScheduler.ResumePolling();
            }
            catch (Exception ex)
            {
                var message = new LogEntry(string.Format("Execute [{0}] ended unsuccessfully with Exception.",
                                                         container.Name),
                                           new List<string> { "General", "ConfigurationManager" },
                                           null, TraceEventType.Error);
                message.ExtendedProperties.Add("Exception", ex);

                logger.Log(message);

                // Any other exception is reduced to GeneralConfigurationError; the original
                // exception appears only in the log entry.
                var status = new ConfigurationStatus(ConfigurationStatusCode.GeneralConfigurationError);

                var ret = container.DoOnException(status);
                CompletePending(container.Specifier, ret);
                dynamicVariableScheduler.ResumePolling();
            }
        }
        else
        {
            var message = new LogEntry(string.Format("Execute was not successful in converting to OperationContainer<{0},{1}>", typeof (TIn), typeof (TOut)),
                                       new List<string> { "General", "ConfigurationManager" },
                                       null, TraceEventType.Error);

            logger.Log(message);
        }
    }

    /// <summary>
    /// Finishes a workspace-path operation when the asynchronous work reports back, producing the
    /// TOut for the pending result.
    /// </summary>
    private void ExecuteCallback<TIn, TOut>(IAsyncResult ar)
        where TIn : class, ISpecifier
        where TOut : class
    {
        ExecutionState<TIn, TOut> container = null;
        LatencyItem li = null;
        TOut ret = default(TOut);

        // AsyncState must be the tuple built in ExecuteWorkItem; otherwise the method logs and
        // returns without completing the pending result or resuming polling.
        var data = ar.AsyncState as Tuple<LatencyItem, ExecutionState<TIn, TOut>>;
        if (data != null)
        {
            container = data.Item2;
            li = data.Item1;
        }
        else
        {
            var message = new LogEntry(string.Format("ExecuteCallback could not retrieve [{0}] - actual [{1}]", typeof(ExecutionState<TIn, TOut>), ar.AsyncState.GetType()),
                                       new List<string> { "General", "ConfigurationManager" },
                                       null, TraceEventType.Error);

            logger.Log(message);
            return;
        }
       

        try
        {
            // The call context is destroyed before DoOnCallback reads the result, so it is already
            // gone even when DoOnCallback throws.
            callContextManager.DestroyCallContext(container.CallHandle.CallHandle, "execute callback completed");

            // DoOnCallback extracts the typed result from the completed IAsyncResult.
            ret = container.DoOnCallback(ar);
            // Latency is stopped and the DoWorkEvent recorded only on success, because an
            // exception skips straight to a catch block.
            li.Stop();

            DiagnosticCollector.StaticRecord(systemId.ToString(),
                                             new DoWorkEvent(systemId, container.CallHandle.Context, li,
                                                             container.Name, container.Call));
        }
        catch (StatusException se)
        {
            var message = new LogEntry(string.Format("ExecuteCallback [{0}] ended unsuccessfully with StatusException.",
                                                     container.Name),
                                       new List<string> { "General", "ConfigurationManager" },
                                       null, TraceEventType.Error);
            message.ExtendedProperties.Add("Status", se.Status);
            message.ExtendedProperties.Add("Exception", se);

            logger.Log(message);

            ret = container.DoOnException(se.Status);
        }
        catch (Exception ex)
        {
            var message = new LogEntry(string.Format("ExecuteCallback [{0}] ended unsuccessfully with Exception.",
                                                     container.Name),
                                       new List<string> { "General", "ConfigurationManager" },
                                       null, TraceEventType.Error);
            message.ExtendedProperties.Add("Exception", ex);

            logger.Log(message);

            var status = new ConfigurationStatus(ConfigurationStatusCode.GeneralConfigurationError);

            ret = container.DoOnException(status);
        }
        finally
        {
            // This runs on every path past the tuple check, with ret taken from DoOnCallback or
            // DoOnException. If DoOnException itself throws, ret is still null here and the
            // exception propagates after this block.
            CompletePending(container.Specifier, ret);
            dynamicVariableScheduler.ResumePolling();
        }
    }

    /// <summary>
    /// Runs the whole handle-path operation synchronously on a pool thread, then completes it in
    /// the finally block.
    /// </summary>
    private void ExecuteWorkItemWithHandle<TIn, TOut>(object state)
        where TIn : class, ISpecifier
        where TOut : class
    {
        TOut ret = default(TOut);
        var container = state as AsyncExecutionState<TIn, TOut>;
        if (container != null)
        {
            try
            {
                dynamicVariableScheduler.PausePolling();

                var li = new LatencyItem();
                li.Start();

                // DoOnExecute returns the result directly, so the latency measured here covers the
                // whole operation.
                ret = container.DoOnExecute(container.Specifier, container.CallHandle);
                li.Stop();

                DiagnosticCollector.StaticRecord(systemId.ToString(),
                                                 new DoWorkEvent(systemId, container.CallHandle.Context, li,
                                                                 container.Name, container.Call));
            }
            catch (StatusException se)
            {
                var message = new LogEntry(string.Format("Execute [{0}] ended unsuccessfully with StatusException.",
                                                         container.Name),
                                           new List<string> { "General", "ConfigurationManager" },
                                           null, TraceEventType.Error);
                message.ExtendedProperties.Add("Status", se.Status);
                message.ExtendedProperties.Add("Exception", se);

                logger.Log(message);

                ret = container.DoOnException(se.Status);
            }
            catch (Exception ex)
            {
                var message = new LogEntry(string.Format("Execute [{0}] ended unsuccessfully with Exception.",
                                                         container.Name),
                                           new List<string> { "General", "ConfigurationManager" },
                                           null, TraceEventType.Error);
                message.ExtendedProperties.Add("Exception", ex);

                logger.Log(message);

                var status = new ConfigurationStatus(ConfigurationStatusCode.GeneralConfigurationError);

                ret = container.DoOnException(status);
            }
            finally
            {
                // On success and both failure paths, the finally block destroys the call context,
                // completes the pending result and resumes polling, in that order.
                callContextManager.DestroyCallContext(container.CallHandle.CallHandle, "execute completed");
                CompletePending(container.Specifier, ret);
                dynamicVariableScheduler.ResumePolling();
            }
        }
        else
        {
            var message = new LogEntry(string.Format("Execute was not successful in converting to OperationContainer<{0},{1}>", typeof (TIn), typeof (TOut)),
                                       new List<string> { "General", "ConfigurationManager" },
                                       null, TraceEventType.Error);

            logger.Log(message);
        }
    }

    /// <summary>
    /// Accepts only the AsyncResult&lt;TOut&gt; returned by a Begin method of this class. Any other
    /// object, including null, throws ArgumentException, and EndInvoke supplies the typed result.
    /// </summary>
    private TOut EndExecute<TOut>(IAsyncResult asyncResult) 
        where TOut: class
    {
        var result = asyncResult as AsyncResult<TOut>;
        if (result == null)
            throw new ArgumentException("asyncResult");

        return result.EndInvoke();
    }

    #region IConfigurationManager

    /// <summary>
    /// Command definition lookups use the handle path, so the lookup runs synchronously on a pool
    /// thread. On failure, callbackCache.GetCommandDefinitionByNumberAndTransaction turns the
    /// status into the result. The call string, for example "Cmd [3], Transaction [1]", is stored
    /// in the container and included in the DoWorkEvent diagnostics.
    /// </summary>
    public IAsyncResult BeginGetCommandDefinitionByNumberAndTransaction(GetCommandDefinitionByNumberAndTransactionSpecifier sp,
                                                     AsyncCallback callback, object state)
    {
        // Command definition lookups always run against the workspace handle for the device
        // workspace id.
        return BeginExecuteWithHandle<GetCommandDefinitionByNumberAndTransactionSpecifier, GetCommandDefinitionByNumberAndTransactionResult>(
                sp,
                workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Device),
                callback, state,
                callbackCache.GetCommandDefinitionByNumberAndTransaction,
                HandleGetCommandDefinitionByNumberAndTransaction,
                "GetCommandDefinitionByNumberAndTransaction",
                string.Format("Cmd [{0}], Transaction [{1}]", sp.CommandNumber, sp.TransactionNumber));
    }

    /// <summary>
    /// Returns the result built by HandleGetCommandDefinitionByNumberAndTransaction, or the
    /// callbackCache result on failure.
    /// </summary>
    public GetCommandDefinitionByNumberAndTransactionResult EndGetCommandDefinitionByNumberAndTransaction(IAsyncResult asyncResult)
    {
        return EndExecute<GetCommandDefinitionByNumberAndTransactionResult>(asyncResult);
    }

    /// <summary>
    /// Matches the synchronous doOnExecute shape of BeginExecuteWithHandle: a specifier and call
    /// handle in, a result out.
    /// </summary>
    private GetTopLevelMenusResult GetTopLevelMenusCore(GetTopLevelMenuSpecifier sp, CallHandleContext cc)
    {
        return referenceListBuilder.GetTopLevelMenus(sp, cc);
    }

    private GetChildrenResult GetChildrenCore(GetChildrenSpecifier sp, CallHandleContext cc)
    {
        return referenceListBuilder.GetChildren(sp, cc);
    }

    /// <summary>
    /// Ignores both the specifier and the call handle; the result comes only from
    /// headerInformationProvider.
    /// </summary>
    private GetHeaderInformationResult GetHeaderInformationCore(GetHeaderInformationSpecifier sp, CallHandleContext cc)
    {
        return headerInformationProvider.GetHeaderInformation();
    }

    #endregion
}
