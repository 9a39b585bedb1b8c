/*
 * Runs an action on a node in two steps. Invoke builds an ActionRequest4 from the target, the call
 * context, and the callback and client state taken from the specifier. It resolves the node, asks
 * the resolver for the action manager responsible for it, and starts the action asynchronously.
 * InvokeActionCallback ends the action through the same manager, takes the status from the
 * returned snapshot, and reports it together with a node description and the action id.
 * m_actionObject carries the resolved node between the two steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Invoke action activity.
/// </summary>
public class InvokeActionActivity : NodeActivityBase
{
    private readonly IAddressSpace m_addressSpace;
    private readonly ILogger m_logger;
    private readonly IActionManagerResolver m_actionManagerResolver;
    /// <summary>
    /// Set in Invoke before the action starts; the callback reads it to describe the node whatever
    /// the outcome.
    /// </summary>
    private INode m_actionObject;

    private InvokeActionSpecifier Specifier
    {
        get { return base.Specifier as InvokeActionSpecifier; }
        set { SetNodeSpecifier(value); }
    }

    public InvokeActionActivity(IAddressSpace addressSpace, InvokeActionSpecifier specifier, IActionManagerResolver actionManagerResolver, IAsyncResult invokeResult, ILogger logger)
        : base(invokeResult, specifier.Id, specifier.CallContext)
    {
        m_addressSpace = addressSpace;
        Specifier = specifier;
        m_logger = logger;

        m_actionManagerResolver = actionManagerResolver;
    }

    public override void Invoke()
    {
        try
        {
            // The request is built before the node lookup, so a failure in either is caught by the
            // same handlers below.
            var actionRequest = new ActionRequest4(Target, Specifier.CallContext, Specifier.ActionRequestCallback, Specifier.ClientState);

            // Put the real node in.
            m_actionObject = m_addressSpace.GetNode(base.Specifier.NodeRelativePath, base.Specifier.CallContext);

            var actionManager = m_actionManagerResolver.ResolveForINode(m_actionObject);
            // The manager itself is passed as the async state so the callback can end the action
            // on the same manager that began it.
            actionManager.BeginInvokeNodeAction(m_actionObject, actionRequest, InvokeActionCallback, actionManager);
        }
        catch (StatusException ex)
        {
            // Failures before the action starts complete at once with no node and no action id.
            Result = new InvokeActionResult(Target, ex.Status, null, null);

            m_logger.Log(new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });

            RaiseCompleted();
        }
        catch (Exception ex)
        {
            // Non-status exceptions map to the default information model status with success
            // false.
            Result = new InvokeActionResult(Target, new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false), null, null);

            m_logger.Log(new LogEntry("Unhandled exception occurred while executing RunAsync() for invoke action activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });

            RaiseCompleted();
        }
    }

    private void InvokeActionCallback(IAsyncResult asyncResult)
    {
        // Starts as a new snapshot so that, if ending the action throws, the result can still ask
        // it for an action id.
        ActionStatusSnapshot invokeActionData = new ActionStatusSnapshot();
        Status status;
        try
        {
            // Relies on the state passed to BeginInvokeNodeAction in Invoke being the
            // IActionManager.
            var actionManager = (IActionManager) asyncResult.AsyncState;
            invokeActionData = actionManager.EndInvokeNodeAction(asyncResult);
            // On success the result's status comes from the snapshot rather than from the call
            // itself.
            status = invokeActionData.GetStatus();
        }
        catch (StatusException ex)
        {
            status = ex.Status;
            m_logger.Log(new LogEntry("InvokeActionCallback() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });
        }
        catch (Exception ex)
        {
            status = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
            m_logger.Log(new LogEntry("Unhandled exception occurred while executing InvokeActionCallback() for invoke action activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });
        }

        // Built from the node resolved in Invoke, so the result names the node even when the
        // action failed.
        var node = new Node
        {
            NodeId = m_actionObject.NodeId,
            BrowseName = m_actionObject.BrowseName,
            BrowsePath = m_actionObject.BrowsePath,
            TypeDefinition = m_actionObject.TypeDefinition
        };

        // The action id comes from the returned snapshot, or from the fresh one created above when
        // ending the action failed.
        Result = new InvokeActionResult(Target, status, node, invokeActionData.GetActionId());
        RaiseCompleted();
    }
}
