/*
 * Reads all attributes of one address-space node asynchronously and returns them as a ReadResult.
 * Invoke resolves the node from the specifier's relative path and starts BeginReadAll with
 * ReadCallback as the completion handler. ReadCallback later ends the read through the same node,
 * held in m_Node. Every path sets Result before calling RaiseCompleted: the failure branches in
 * Invoke do so, and so does ReadCallback on both success and failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Velledex.CCS.Common.Logging.Interfaces;

using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Interfaces.Results;

using Velledex.CCS.Common.Status;

public class ReadAllActivity : NodeActivityBase
{
    /// <summary>
    /// Set in Invoke before the read begins. ReadCallback relies on it to end the read and to copy
    /// the node's identity into the result.
    /// </summary>
    INode m_Node;

    private readonly IAddressSpace m_AddressSpace;
    private readonly ILogger m_Logger;

    /// <summary>
    /// Typed view of the base Specifier. The getter yields null if the stored specifier is not a
    /// ReadAllSpecifier, and the setter stores the value through SetNodeSpecifier.
    /// </summary>
    private ReadAllSpecifier m_Specifier
    {
        get
        {
            return Specifier as ReadAllSpecifier;
        }
        set
        {
            SetNodeSpecifier(value);
        }
    }

    /// <summary>
    /// The base call reads specifier.Id, so a null specifier throws before any field is assigned.
    /// </summary>
    public ReadAllActivity(IAddressSpace addressSpace, ReadAllSpecifier specifier, IAsyncResult result, ILogger logger) : base(result, specifier.Id, specifier.CallContext)
    {
        m_AddressSpace = addressSpace;
        m_Specifier = specifier;
        m_Logger = logger;
    }

    public override void Invoke()
    {
        try
        {
            //get node from addressSpace based on nodeRelativePath
            m_Node = m_AddressSpace.GetNode(Specifier.NodeRelativePath, Specifier.CallContext);

            //call node's ReadAll method
            m_Node.BeginReadAll(m_Specifier.Id, m_Specifier.CallContext, ReadCallback, this);

        }
        catch (StatusException statusException)
        {
            // Failure results here carry only the status from the exception, with no node and no
            // attribute list.
            Result = new ReadResult(m_Specifier.Id, statusException.Status, null, null);

            RaiseCompleted();
        }
        catch (Exception exception)
        {
            Result = new ReadResult(m_Specifier.Id, new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Root, false), null, null);

            RaiseCompleted();
            // Unlike the StatusException branch, this one logs, and the entry is written after
            // completion has been raised.
            var newEntry = new LogEntry("Unhandled exception occurred in RunAsync()", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            newEntry.ExtendedProperties["Exception"] = exception;
            m_Logger.Log(newEntry);
        }
    }

    private void ReadCallback(IAsyncResult result)
    {
        List<AttributeReadResult> attrResults = new List<AttributeReadResult>();
        Status status;

        // The body runs once: success breaks inside the try, and every catch falls through to the
        // break after it.
        while(true)
        {
            try
            {
                // If this throws, attrResults stays the empty list created above, so the result
                // still holds a non-null list.
                attrResults = m_Node.EndReadAll(result).ToList();

                // A success status that carries no status code.
                status = new Status(null, StatusType.Root, true);
                break;
            }
            catch (StatusException statusException)
            {
                status = statusException.Status;

                var newEntry = new LogEntry("ReadCallback() ended unsuccessfully with StatusException for read all activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
                newEntry.ExtendedProperties["Exception"] = statusException;
                m_Logger.Log(newEntry);
            }
            catch (Exception exception)
            {
                status = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Root, false);

                var newEntry = new LogEntry("Unhandled exception occured in ReadCallback() read all activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
                newEntry.ExtendedProperties["Exception"] = exception;
                m_Logger.Log(newEntry);
            }

            break;
        }

        // Only the node's identity fields are copied into a new Node. This also happens on
        // failure, because m_Node was already resolved in Invoke.
        Result = new ReadResult(m_Specifier.Id, status, new Node { NodeId = m_Node.NodeId, BrowseName = m_Node.BrowseName, BrowsePath = m_Node.BrowsePath, TypeDefinition = m_Node.TypeDefinition}, attrResults);

        RaiseCompleted();
    }
}
