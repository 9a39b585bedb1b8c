/*
 * Removes an access-control node's runtime hookups from the Information Model. Invoke looks the
 * node up in the address space by the specifier's Id and requires it to implement
 * IAccessControlNode. It then unregisters the node's unsolicited UI callback, shuts down and
 * disposes the configuration managers registered for its SystemId, and unlocks it. Every path
 * stores a DeleteAccessControlResult in Result and calls RaiseCompleted, so the asynchronous
 * operation is signalled on success and failure alike. Failures become a failed Status and a log
 * entry rather than being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Implementation.Actions;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Compose component and it's interactions to perform a 'Delete Access Control ' operation of the Information Model.
/// </summary>
public class DeleteAccessControlActivity : ActivityBase
{
    #region Private Properties

    /// <summary>
    /// Set only in the constructor; its Id is both the activity id passed to the base class and the
    /// key used to find the node.
    /// </summary>
    private DeleteAccessControlSpecifier Specifier { get; }

    /// <summary>
    /// Holds the looked-up node cast to IAccessControlNode; it is null when the node is of another
    /// kind.
    /// </summary>
    private IAccessControlNode DeviceNode { get; set; }

    #endregion Private Properties

    #region Private Fields

    private readonly IAddressSpace _addressSpace;
    private readonly ILogger _logger;
    /// <summary>
    /// Holds the per-SystemId UI callbacks and configuration managers that this activity tears
    /// down.
    /// </summary>
    private readonly IUnsolicitedUiDeviceActionManager _unsolicitedUiActionManager;

    #endregion Private Fields

    #region Constructor

    /// <summary>
    /// Initializes a new delete access control activity
    /// </summary>
    /// <param name="addressSpace">The reference of address space in the information model.</param>
    /// <param name="specifier">The command specifier for deleting an access control.</param>
    /// <param name="asyncResult">IAsyncResult instance of the asynchronous operation.</param>
    /// <param name="logger">The logging framework.</param>
    /// <param name="actionManager"><see cref="IUnsolicitedUiDeviceActionManager"/></param>
    public DeleteAccessControlActivity(IAddressSpace addressSpace, DeleteAccessControlSpecifier specifier,
        IAsyncResult asyncResult, ILogger logger, IUnsolicitedUiDeviceActionManager actionManager) : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        _addressSpace = addressSpace;
        Specifier = specifier;
        _logger = logger;
        _unsolicitedUiActionManager = actionManager;
    }

    #endregion Constructor

    #region Public Method

    /// <summary>
    /// Executes the steps to delete an access control.
    /// </summary>
    public override void Invoke()
    {
        try
        {
            INode node = _addressSpace.GetNode(Specifier.Id);

            // A node of another kind gives null here, which the next check turns into a
            // StatusException carrying its BrowsePath, handled by the first catch.
            DeviceNode = node as IAccessControlNode;

            if (DeviceNode == null)
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.DeleteAccessControl_NodeIsNotOfAccessControlNodeType, StatusType.Good, false), $"Node is not a AccessControlNode, node relative path : {node.BrowsePath}");

            // Only access-control nodes that are also device nodes get the extra status check
            // below; others skip it.
            IDeviceNode deviceNode = DeviceNode as IDeviceNode;

            if (deviceNode != null)
            {
                Status status = deviceNode.Status();

                // An unsuccessful status is only logged; the deletion steps still continue.
                if (status.IsSuccessful == false)
                {
                    LogEntry entry = new LogEntry("Failed to set DeviceNode Deleting Device State.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
                    entry.ExtendedProperties.Add("Activity", this);
                    entry.ExtendedProperties.Add("Status", status);
                    _logger.Log(entry);
                }
            }

            _unsolicitedUiActionManager.UnregisterUnsolicitedUiActionCallback(DeviceNode.SystemId);

            // The removed managers are returned so this method can tear them down: the list is
            // walked twice, first to shut down subscriptions before Unlock and then to dispose
            // them after it.
            var configMgrs = _unsolicitedUiActionManager.RemoveConfigurationManagers(DeviceNode.SystemId);

            foreach (IConfigurationManager configurationManager in configMgrs)
            {
                configurationManager.ShutdownSubscription();
            }

            // Unlock runs with the caller's context after subscriptions are shut down but before
            // any manager is disposed.
            DeviceNode.Unlock(Specifier.CallContext);

            foreach (IConfigurationManager configurationManager in configMgrs)
            {
                configurationManager.Dispose();
            }

            // The result carries a new Data.Node that copies the identity fields of the looked-up
            // node.
            var result = new DeleteAccessControlResult(Target, new Status(null, StatusType.Good, true), new Velledex.CCS.InformationModel.Data.Node
            {
                NodeId = node.NodeId,
                BrowseName = node.BrowseName,
                BrowsePath = node.BrowsePath,
                TypeDefinition = node.TypeDefinition
            });
            Result = result;

            RaiseCompleted();
        }
        catch (StatusException exception)
        {
            // Status failures, including the wrong-node-type case, pass their own Status through
            // with no node.
            var result = new DeleteAccessControlResult(Target, exception.Status, null);
            Result = result;

            LogEntry e = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            e.ExtendedProperties.Add("Activity", this);
            e.ExtendedProperties.Add("Exception", exception);
            _logger.Log(e);

            RaiseCompleted();
        }
        catch (Exception unhandledException)
        {
            // Any other exception is reported as the General status code with the success flag
            // false and no node.
            var result = new DeleteAccessControlResult(Target, new Status(StatusCodes.InformationModelStatus.General, StatusType.Good, false), null);
            Result = result;

            LogEntry logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for delete access control activity.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", unhandledException);
            _logger.Log(logEntry);

            RaiseCompleted();
        }
    }

    #endregion Public Method
}
