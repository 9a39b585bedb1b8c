/*
 * Resumes polling on a device online view node and reports the outcome as a ResumePollingResult
 * addressed to the activity's Target. Invoke resolves the node from the specifier's relative path,
 * requires it to be a DeviceOnlineViewNode and starts BeginResumePolling with
 * ResumePollingCallback as the completion handler. The callback ends the operation through the
 * node kept in m_ViewNode. On every path Result is set before RaiseCompleted is called, and any
 * failure is logged first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Status;

using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Data;

using Velledex.CCS.Common.Logging.Interfaces;

public class ResumePollingActivity : NodeActivityBase
{
    /// <summary>
    /// Set by Invoke, and only used once the type check has passed. The callback uses it to end the
    /// operation and to describe the node in the result.
    /// </summary>
    DeviceOnlineViewNode m_ViewNode;

    private readonly IAddressSpace m_AddressSpace;
    private readonly ILogger m_Logger;

    /// <summary>
    /// Typed view of the base Specifier. The getter is null when the stored specifier is not a
    /// ResumePollingSpecifier, and the setter stores the value through SetNodeSpecifier.
    /// </summary>
    private ResumePollingSpecifier m_Specifier
    {
        get
        {
            return Specifier as ResumePollingSpecifier;
        }
        set
        {
            SetNodeSpecifier(value);
        }
    }

    /// <summary>
    /// The base call reads specifier.Id, so specifier must not be null.
    /// </summary>
    public ResumePollingActivity(IAddressSpace addressSpace, ResumePollingSpecifier specifier, IAsyncResult result, ILogger logger) : base(result, specifier.Id, specifier.CallContext)
    {
        m_AddressSpace = addressSpace;
        m_Specifier = specifier;
        m_Logger = logger;
    }

    public override void Invoke()
    {
        try
        {
            INode node = m_AddressSpace.GetNode(Specifier.NodeRelativePath, Specifier.CallContext);
            // The as cast yields null for any other node type, which the next check turns into a
            // BadNotSupported status.
            m_ViewNode = node as DeviceOnlineViewNode;

            if (m_ViewNode == null)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.BadNotSupported, StatusType.Root, false), string.Format("Node is not a DeviceOnlineViewNode, node relative path : {0}", node.BrowsePath));
            }

            //call node's ResumePolling method
            m_ViewNode.BeginResumePolling(Specifier.CallContext, ResumePollingCallback, this);
        }
        catch (StatusException statusException)
        {
            // Failure results from Invoke carry no node description, only the target and the
            // status.
            Result = new ResumePollingResult(Target, statusException.Status, null);

            var newEntry = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            newEntry.ExtendedProperties["Activity"] = this;
            newEntry.ExtendedProperties["Exception"] = statusException;
            m_Logger.Log(newEntry);

            RaiseCompleted();
        }
        catch (Exception exception)
        {
            Result = new ResumePollingResult(Target, new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Root, false), null);

            var newEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for resume polling activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            newEntry.ExtendedProperties["Activity"] = this;
            newEntry.ExtendedProperties["Exception"] = exception;
            m_Logger.Log(newEntry);

            RaiseCompleted();
        }
    }

    //when BeginResumePolling operation completes, invoke ResumePollingCallback
    private void ResumePollingCallback(IAsyncResult result)
    {
        Status status;

        try
        {
            // The status comes from the operation's own result, so it can be unsuccessful without
            // any exception being thrown.
            status = m_ViewNode.EndResumePolling(result).Status;
        }
        catch (StatusException statusException)
        {
            status = statusException.Status;

            var newEntry = new LogEntry("ResumePollingCallback() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            newEntry.ExtendedProperties["Activity"] = this;
            newEntry.ExtendedProperties["Exception"] = statusException;
            m_Logger.Log(newEntry);
        }
        catch (Exception exception)
        {
            // Exceptions other than StatusException are reduced to a generic Bad status. The
            // exception itself goes only to the log.
            status = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Root, false);

            var newEntry = new LogEntry("Unhandled exception occurred while executing ResumePollingCallback() for resume polling activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            newEntry.ExtendedProperties["Activity"] = this;
            newEntry.ExtendedProperties["Exception"] = exception;
            m_Logger.Log(newEntry);
        }

        // The node description is filled on failure as well, because m_ViewNode was set before the
        // operation began.
        Result = new ResumePollingResult(Target, status, new Node { NodeId = m_ViewNode.NodeId, BrowseName = m_ViewNode.BrowseName, BrowsePath = m_ViewNode.BrowsePath, TypeDefinition = m_ViewNode.TypeDefinition });
        
        RaiseCompleted();
    }
}
