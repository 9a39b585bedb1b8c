/*
 * Runs a view's commit as an asynchronous begin/end pair and turns the outcome into one
 * ViewCommitChangesResult. BeginEndRun starts the commit with the context captured at
 * construction. CompleteEndRun ends it and copies each per-variable status and communication
 * response into a VariableCommitResult. It then resolves each result's browse path through the
 * path builder. A failed path lookup is logged, and that entry stays in the list without a path. A
 * failure ending the commit itself gives a result that carries only a status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;

public class CommitChangesOperation : ResultOperationBase<ViewCommitChangesResult>
{
    private readonly IConfigurationOperations view;
    private readonly CallContext context;
    private readonly IParameterBrowsePathBuilder parameterBrowsePathBuilder;
    private readonly ILogger logger;


    public CommitChangesOperation(IConfigurationOperations view, CallContext context, IParameterBrowsePathBuilder parameterBrowsePathBuilder,
        ILogger logger)
    {
        this.view = view;
        this.context = context;
        this.parameterBrowsePathBuilder = parameterBrowsePathBuilder;
        this.logger = logger;
    }


    /// <summary>
    /// The callContext argument is not passed on; the view gets the context stored by the
    /// constructor. CompleteEndRun must later receive the IAsyncResult returned here.
    /// </summary>
    public override IAsyncResult BeginEndRun(CallContext unusedCallContext, AsyncCallback callback, object asyncState)
    {
        return view.BeginCommitChanges(context, callback, asyncState);
    }

    /// <summary>
    /// Each path through this method adds exactly one result to the list, so callers get a
    /// single-element sequence whether the commit succeeded or threw.
    /// </summary>
    public override IEnumerable<ViewCommitChangesResult> CompleteEndRun(IAsyncResult asyncResult)
    {
        List<ViewCommitChangesResult> results = new List<ViewCommitChangesResult>();
        try
        {
            CommitChangesResult viewResult = view.EndCommitChanges(asyncResult);
            List<VariableCommitResult> variableCommitResults = new List<VariableCommitResult>();
            foreach (var variableCommitResult in viewResult.CommitVariableResults)
            {
                // The entry is created and added before the path lookup, so a lookup that throws
                // still leaves its status and response in the output.
                VariableCommitResult fdiOnlineViewCommitChangesResult = new VariableCommitResult
                {
                    Status = variableCommitResult.Status,
                    CommunicationResponse = variableCommitResult.CommunicationResponse
                };
                variableCommitResults.Add(fdiOnlineViewCommitChangesResult);
                try
                {
                    // Single() throws if the builder returns zero or several paths for the one
                    // identifier. That exception, like a failed IViewNode cast here, is caught
                    // below and affects only this variable.
                    fdiOnlineViewCommitChangesResult.VariableBrowsePath = parameterBrowsePathBuilder.GetEditBrowsePaths((IViewNode)view, ((IViewNode)view).ConfigurationManager, context,
                        new List<Velledex.CCS.Common.Data.ReferenceIdentifier.DdItemReferenceIdentifier>() { variableCommitResult.ReferenceIdentifier }).Single();
                }
                catch (System.Exception failedVariableCommitResultException)
                {
                    // Unknown is the fallback status unless the exception is a StatusException
                    // carrying its own status.
                    Status status = new Status(StatusCodes.InformationModelStatus.Unknown);
                    if (failedVariableCommitResultException is StatusException statusException)
                    {
                        status = statusException.Status;
                    }
                    var logEntry = new LogEntry("Failed getting variable browse path for a Variable Commit Result.",
                        new List<string>() { @"General", @"Information Model" }, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Status", status);
                    logEntry.ExtendedProperties.Add("Exception", failedVariableCommitResultException);
                    logEntry.ExtendedProperties.Add("ReferenceIdentifier", variableCommitResult.ReferenceIdentifier);
                    logger.Log(logEntry);
                }
            }
            // This cast sits outside the inner try, so if view is not an IViewNode the general
            // catch below turns the whole commit into an Unknown status.
            ViewCommitChangesResult viewCommitChangesResult = new ViewCommitChangesResult
            {
                ViewName = ((IViewNode)view).BrowseName
            };
            viewCommitChangesResult.Status = viewResult.Status;
            viewCommitChangesResult.VariableCommitResults = variableCommitResults;

            results.Add(viewCommitChangesResult);
        }
        catch (StatusException statusException)
        {
            // The error results carry no ViewName and no VariableCommitResults, only the status.
            results.Add(
                new ViewCommitChangesResult() { Status = statusException.Status }
                );
            var logEntry = new LogEntry("Exit edit sub operation EndRun() ended unsuccessfully with StatusException.",
                new List<string>() { @"General", @"Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("SubOperation", this);
            logEntry.ExtendedProperties.Add("Exception", statusException);
            logger.Log(logEntry);
        }
        catch (System.Exception exception)
        {
            results.Add(
                new ViewCommitChangesResult() { Status = new Status(StatusCodes.InformationModelStatus.Unknown) }
                );
            var logEntry = new LogEntry("Unhandled exception occurred while executing EndRun() for exit edit sub operation.",
                new List<string>() { @"General", @"Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("SubOperation", this);
            logEntry.ExtendedProperties.Add("Exception", exception);
            logger.Log(logEntry);
        }
        return results;
    }
}
