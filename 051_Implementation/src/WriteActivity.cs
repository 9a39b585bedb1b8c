/*
 * Writes one attribute value to a node in the address space as an asynchronous activity. Invoke
 * resolves the node from the specifier's relative path, keeps it in _node, and starts BeginWrite
 * with WriteCallback. The callback calls EndWrite on that same node and builds a WriteResult. The
 * result carries the status, a Node copy of the node's identity fields and the attribute write
 * result. In either step, a StatusException supplies its status and any other exception maps to an
 * Unknown status; the error is logged and RaiseCompleted is still called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public class WriteActivity : NodeActivityBase
{
    /// <summary>
    /// Set in Invoke and read again in WriteCallback, which is why the node is kept as a field
    /// rather than a local.
    /// </summary>
    private INode _node;
    private readonly IAddressSpace _addressSpace;
    private readonly ILogger _logger;

    /// <summary>
    /// Hides the base Specifier. The getter casts with as, so it returns null if the base holds a
    /// specifier of another type; the setter stores through SetNodeSpecifier.
    /// </summary>
    private new WriteSpecifier Specifier
    {
        get { return base.Specifier as WriteSpecifier; }
        set { SetNodeSpecifier(value); }
    }

    #region Constructors
    
    public WriteActivity(IAddressSpace addressSpace, WriteSpecifier specifier, IAsyncResult asyncResult, ILogger logger)
        : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        _addressSpace = addressSpace;
        Specifier = specifier;
        _logger = logger; 
    }
    #endregion Constructors

    #region Public Members

    /// <summary>
    /// This function starts the Write activity
    /// </summary>
    public override void Invoke()
    {
        try
        {
            // GetNode reads the path through base.Specifier. _node must be assigned before
            // BeginWrite, since the callback calls EndWrite on it.
            _node = _addressSpace.GetNode(base.Specifier.NodeRelativePath, base.Specifier.CallContext);
            _node.BeginWrite(Specifier.AttributeName, Specifier.AttributeValue, Specifier.CallContext, WriteCallback, this);
        }
        catch (StatusException ex)
        {
            // When starting the write fails, no node was written, so the node and attribute result
            // parts of the WriteResult are null.
            Result = new WriteResult(Target, ex.Status, null, null);
            LogEntry statusException = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            statusException.ExtendedProperties.Add("Activity", this);
            statusException.ExtendedProperties.Add("Exception", ex);
            _logger.Log(statusException);
            RaiseCompleted();
        }
        catch (Exception ex)
        {
            Result = new WriteResult(Target, new Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.Unknown, StatusType.Unknown, false), null, null);
            LogEntry unhandedException = new LogEntry("Unhandled exception occurred while executing RunAsync() for write activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            unhandedException.ExtendedProperties.Add("Activity", this);
            unhandedException.ExtendedProperties.Add("Exception", ex);
            _logger.Log(unhandedException);
            RaiseCompleted();
        }
    }

    private void WriteCallback(IAsyncResult asyncResult)
    {
        // Both start as null so that, after a caught exception, result stays null in the
        // WriteResult and status is filled by the catch.
        AttributeWriteResult result = null;
        Status status = null;
        try
        {
            result = _node.EndWrite(asyncResult);
            // On a normal return the status comes from the attribute write result rather than from
            // an exception.
            status = result.Status;
        }
        catch (StatusException ex)
        {
            status = ex.Status;
            LogEntry statusException = new LogEntry("WriteCallback() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            statusException.ExtendedProperties.Add("Activity", this);
            statusException.ExtendedProperties.Add("Exception", ex);
            _logger.Log(statusException);
        }
        catch (Exception ex)
        {
            status = new Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.Unknown, StatusType.Unknown, false);
            LogEntry unhandedException = new LogEntry("Unhandled exception occurred while executing WriteCallback() for write activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            unhandedException.ExtendedProperties.Add("Activity", this);
            unhandedException.ExtendedProperties.Add("Exception", ex);
            _logger.Log(unhandedException);
        }
        // _node is always set here, because this callback is only registered through BeginWrite
        // called on _node. A Node copy is built even when EndWrite failed.
        Result = new WriteResult(Target, status, new Node { NodeId = _node.NodeId, BrowseName = _node.BrowseName, BrowsePath = _node.BrowsePath, TypeDefinition = _node.TypeDefinition }, result);
        RaiseCompleted();
    }
    #endregion Public Members
}
