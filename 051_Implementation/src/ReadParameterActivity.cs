/*
 * Reads selected attributes of a device parameter that is named by a reference identifier rather
 * than by a browse path. Invoke resolves the specifier's node, which must be a topology element.
 * Through its view's configuration manager it then asks, synchronously, for the parameter's
 * ancestor references in the device workspace. It turns those references into a relative browse
 * path under ParameterSet, writes that path back into the specifier and resolves the node again.
 * The read of the requested attribute names then starts on that parameter node, and ReadCallback
 * ends the read and builds the ReadResult. Every failure in Invoke is logged and completes the
 * activity with a node-less result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;

using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;

using Velledex.CCS.InformationModel.Fdi.Interfaces;

using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

using Velledex.CCS.InformationModel.Interfaces.Results;

public class ReadParameterActivity : NodeActivityBase
{
    /// <summary>
    /// First holds the topology element node. It is then replaced by the resolved parameter node,
    /// which the read and ReadCallback use.
    /// </summary>
    INode m_Node;
    /// <summary>
    /// Turns the ancestor references returned by the configuration manager into a relative browse
    /// path string.
    /// </summary>
    IParameterBrowsePathBuilder m_ParameterBrowsePathBuilder;

    private readonly IAddressSpace m_AddressSpace;
    private readonly ILogger m_Logger;

    /// <summary>
    /// Typed view of the base Specifier. The getter is null when the stored specifier is of another
    /// type, and the setter stores the value through SetNodeSpecifier.
    /// </summary>
    private ReadParameterByRefIdSpecifier m_Specifier
    {
        get
        {
            return Specifier as ReadParameterByRefIdSpecifier;
        }
        set
        {
            SetNodeSpecifier(value);
        }
    }

    /// <summary>
    /// The base call reads specifier.Id, so specifier must not be null.
    /// </summary>
    public ReadParameterActivity(IAddressSpace addressSpace, ReadParameterByRefIdSpecifier specifier, IParameterBrowsePathBuilder parameterBrowsePathBuilder,IAsyncResult result, ILogger logger) : base(result, specifier.Id, specifier.CallContext)
    {
        m_AddressSpace = addressSpace;
        m_Specifier = specifier;
        m_ParameterBrowsePathBuilder = parameterBrowsePathBuilder;
        m_Logger = logger;
    }

    public override void Invoke()
    {
        try
        {
            m_Node = m_AddressSpace.GetNode(m_Specifier.NodeRelativePath, Specifier.CallContext);

            string relativePath = null;

            // Only topology elements can be mapped from a reference identifier. Any other node
            // goes to the else branch and fails with a status.
            if (m_Node is ITopologyElementNode)
            {
                ITopologyElementNode node = m_Node as ITopologyElementNode;
                IViewNode viewNode = node.View;
                IConfigurationManager configurationManager = viewNode.ConfigurationManager;
                // The ancestor lookup is always made in the device workspace.
                WorkspaceHandle workspaceHandle = configurationManager.GetWorkspaceHandle(WorkspaceId.Device);

                // The cast requires the specifier's reference identifier to be a
                // DdItemReferenceIdentifier. Any other type throws InvalidCastException, which
                // ends in the general catch with a Bad status.
                var getParameterAncestorSpecifier = new GetParameterAncestorSpecifier(configurationManager.Identifier, (DdItemReferenceIdentifier)m_Specifier.ReferenceIdentifier, workspaceHandle, Specifier.CallContext);
                // The callback does nothing because the End call on the next line waits for the
                // operation and collects its result on this thread.
                IAsyncResult asyncResult = configurationManager.BeginGetParameterAncestor(getParameterAncestorSpecifier, ar => { }, null);
                GetParameterAncestorResult result = configurationManager.EndGetParameterAncestor(asyncResult);
                if (result.Status.IsSuccessful)
                {
                    relativePath = m_ParameterBrowsePathBuilder.BuildRelativeBrowsePath(result.References);

                    // This is a substring match anywhere in the path. For example, a built path
                    // "/Temperature" becomes "/ParameterSet/Temperature", while a path that
                    // already contains ParameterSet anywhere is kept as is.
                    if (!relativePath.Contains("ParameterSet"))
                    {
                        relativePath = "/ParameterSet" + relativePath;
                    }

                    // This changes the specifier's own path object, so afterwards the caller's
                    // specifier carries the parameter path.
                    Specifier.NodeRelativePath.RelativePath = relativePath;
                }
                else
                {
                    //Error

                    throw new StatusException(result.Status, string.Format("Bad status attempting to GetParameterAncestors: for Node {0}, with status {1}", viewNode.BrowsePath, result.Status));
                }

                // Resolves the node again with the updated path, this time reaching the parameter
                // node that the read targets.
                m_Node = m_AddressSpace.GetNode(Specifier.NodeRelativePath, Specifier.CallContext);
            }
            else
            {
                // The failure status here carries no status code.
                throw new StatusException(new Status(null, StatusType.Root, false), "This node is not a view");
            }

            //call node's Read passing in list of properties to read
            m_Node.BeginRead(m_Specifier.AttributeNames, m_Specifier.Id, m_Specifier.CallContext, ReadCallback, this);
        }
        catch (StatusException statusException)
        {
            // Failure results from Invoke carry no node and no attribute list. Unlike the success
            // path, they are logged together with the activity itself.
            Result = new ReadResult(m_Specifier.Id, statusException.Status, null, null);

            var newEntry = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            newEntry.ExtendedProperties["Activity"] = this;
            newEntry.ExtendedProperties["Exception"] = statusException;
            m_Logger.Log(newEntry);

            RaiseCompleted();
        }
        catch (Exception exception)
        {
            Result = new ReadResult(m_Specifier.Id, new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Root, false), null, null);

            var newEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for read activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            newEntry.ExtendedProperties["Activity"] = this;
            newEntry.ExtendedProperties["Exception"] = exception;
            m_Logger.Log(newEntry);

            RaiseCompleted();
        }
    }
    
    private void ReadCallback(IAsyncResult result)
    {
        List<AttributeReadResult> attrResults = new List<AttributeReadResult>();
        Status status;

        while(true)
        {
            // Reset on each pass so that a failed EndRead leaves an empty list rather than stale
            // results. The body runs once, since every branch reaches the break.
            attrResults = new List<AttributeReadResult>();

            try
            {
                attrResults = m_Node.EndRead(result).ToList();

                // A success status that carries no status code.
                status = new Status(null, StatusType.Root, true);
            }
            catch (StatusException statusException)
            {
                status = statusException.Status;

                var newEntry = new LogEntry("ReadCallback() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
                newEntry.ExtendedProperties["Activity"] = this;
                newEntry.ExtendedProperties["Exception"] = statusException;
                m_Logger.Log(newEntry);
            }
            catch (Exception exception)
            {
                status = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Root, false);

                var newEntry = new LogEntry("Unhandled exception occurred while executing ReadCallback() for read activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
                newEntry.ExtendedProperties["Activity"] = this;
                newEntry.ExtendedProperties["Exception"] = exception;
                m_Logger.Log(newEntry);
            }
            break;
        }
        
        // The identity fields come from the parameter node resolved in Invoke, and they are filled
        // on failure as well.
        Result = new ReadResult(m_Specifier.Id, status, new Node { NodeId = m_Node.NodeId, BrowseName = m_Node.BrowseName, BrowsePath = m_Node.BrowsePath, TypeDefinition = m_Node.TypeDefinition }, attrResults);

        RaiseCompleted();
    }

}
