/*
 * Runs a device scan as an asynchronous activity. Invoke resolves the target node, requires it to
 * be both an IViewNode and an ActionDispatcher, resolves an action manager from the view's
 * access-control node and starts BeginScan with ScanDeviceCallback as the completion handler. The
 * callback ends the scan, turns its outcome or any exception into a Status, and publishes a
 * ScanDeviceResult that identifies the view node before calling RaiseCompleted. The view node is
 * kept in a field between Invoke and the callback, so the callback depends on Invoke having set
 * it. If Invoke fails before the scan starts, it sets an error result with no node and completes
 * the activity itself.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using ConfigurationScanDeviceSpecifier = Velledex.CCS.Configuration.Interfaces.Specifiers.ScanDeviceSpecifier;

#endregion

/// <summary>
/// Implements the IAddressSpace.ScanDevice() interface as an activity that is
/// executed async and that returns the result when the scan is completed.  This
/// is done because this operation often takes a long time to execute.
/// </summary>
public class ScanDeviceActivity : NodeActivityBase
{
    private readonly IAddressSpace _addressSpace;
    private readonly ILogger _logger;
    /// <summary>
    /// Assigned only in Invoke and read again in ScanDeviceCallback, both to resolve the action
    /// manager a second time and to fill the result's node fields.
    /// </summary>
    private IViewNode _deviceConfigurationView;
    private readonly IActionManagerResolver _actionManagerResolver;

    /// <summary>
    /// Typed view of the base Specifier. The getter yields null if the stored specifier is not a
    /// ScanDeviceSpecifier, and the setter stores the value through SetNodeSpecifier.
    /// </summary>
    private ScanDeviceSpecifier ScanSpecifier
    {
        get => Specifier as ScanDeviceSpecifier;
        set => SetNodeSpecifier(value);
    }

    /// <summary>
    /// Defines the constructor for the ScanDeviceActivity.
    /// </summary>
    /// <param name="addressSpace">IAddressSpace that is executing this activity.</param>
    /// <param name="specifier">Contains parameters to do a scan.</param>
    /// <param name="actionManagerResolver">Resolves the action manager that runs the scan for the node.</param>
    /// <param name="asyncResult">The async result handed to the activity base.</param>
    /// <param name="logger">The ILogger.</param>
    public ScanDeviceActivity(
        IAddressSpace addressSpace,
        ScanDeviceSpecifier specifier,
        IActionManagerResolver actionManagerResolver,
        IAsyncResult asyncResult,
        ILogger logger) : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        _addressSpace = addressSpace;
        _logger = logger;
        // The base constructor receives only the Id and CallContext, so the whole specifier is
        // stored here for Invoke to read NodeRelativePath later.
        ScanSpecifier = specifier;

        _actionManagerResolver = actionManagerResolver;
    }

    /// <summary>
    /// Execute the scan device on the node of the specifier.
    /// </summary>
    public override void Invoke()
    {
        try
        {
            INode node = _addressSpace.GetNode(Specifier.NodeRelativePath, Specifier.CallContext);

            _deviceConfigurationView = node as IViewNode;
            ActionDispatcher actionDispatcher = node as ActionDispatcher;
            // Both casts must succeed. The view node supplies the access-control node and the
            // result's identity fields, and the dispatcher is the object BeginScan acts on. If
            // GetNode returns null, both casts yield null and this branch is taken as well.
            if (_deviceConfigurationView == null || actionDispatcher == null)
            {
                // The OperationNotSupported status travels in the exception to the catch block
                // below, which copies it into the result.
                throw new StatusException(
                    new Status(StatusCodes.InformationModelStatus.OperationNotSupported),
                    $"Fail to retrieve Scan Device View node from address space with node relative path: {ScanSpecifier.NodeRelativePath}.  This might not be supported on this node.");
            }

            // The action manager is chosen per access-control node. The callback resolves it again
            // from the same node instead of keeping this instance.
            IActionManager actionManager = _actionManagerResolver.ResolveForNode(_deviceConfigurationView.AccessControlNode);

            // Only the Id and call context are forwarded to the configuration-layer specifier; the
            // target is given by the dispatcher argument rather than by a path.
            ConfigurationScanDeviceSpecifier scanDeviceSpecifier = new ConfigurationScanDeviceSpecifier(ScanSpecifier.Id, ScanSpecifier.CallContext);

            // No result is produced here. ScanDeviceCallback builds it when the action manager
            // invokes the callback, and null is passed as async state because the callback reads
            // its context from fields.
            actionManager.BeginScan(actionDispatcher, scanDeviceSpecifier, ScanDeviceCallback, null);
        }
        catch (Exception e)
        {
            // This generic status covers exceptions that are not a StatusException. A
            // StatusException, including the one thrown above, supplies its own status instead.
            var errorStatus = new Status(StatusCodes.InformationModelStatus.BadOperationEventNotAborted);
            if (e is StatusException statusException)
            {
                errorStatus = statusException.Status;
            }

            // The result carries no node because the view node may never have been resolved.
            // RaiseCompleted is called here because this path ends the activity without the
            // callback.
            Result = new ScanDeviceResult(Target, errorStatus, null);
            var entry = new LogEntry("Unhandled exception occurred while executing ScanDevice Activity",
                                     new List<string> {"General", "Information Model"},
                                     null,
                                     TraceEventType.Error);
            entry.ExtendedProperties.Add("Activity", this);
            entry.ExtendedProperties.Add("Exception", e);
            _logger.Log(entry);
            RaiseCompleted();
        }
    }

    /// <summary>
    /// Completion handler for BeginScan. Every path sets Result and calls RaiseCompleted, so the
    /// activity always finishes once this runs.
    /// </summary>
    private void ScanDeviceCallback(IAsyncResult ar)
    {
        Status status;
        try
        {
            IActionManager actionManager = _actionManagerResolver.ResolveForNode(_deviceConfigurationView.AccessControlNode);

            // The response status becomes the result status whether the scan succeeded or failed;
            // only thrown exceptions go to the catch blocks.
            var response = actionManager.EndScan(ar);

            status = response.Status;
        }
        catch (StatusException statusException)
        {
            // The status carried by the exception is reused directly. Any other exception type
            // falls to the next catch and is given a generic status.
            status = statusException.Status;
            var entry = new LogEntry("ScanDeviceCallback() ended unsuccessfully with statusException.",
                                     new List<string> {"General", "Information Model"},
                                     null,
                                     TraceEventType.Error);
            entry.ExtendedProperties.Add("Activity", this);
            entry.ExtendedProperties.Add("Exception", statusException);
            _logger.Log(entry);
        }
        catch (Exception e)
        {
            status = new Status(StatusCodes.InformationModelStatus.BadOperationEventNotAborted);
            var entry = new LogEntry("Unhandled exception occurred while executing ScanDeviceCallback() for pause polling activity.",
                                     new List<string> {"General", "Information Model"},
                                     null,
                                     TraceEventType.Error);
            entry.ExtendedProperties.Add("Activity", this);
            entry.ExtendedProperties.Add("Exception", e);
            _logger.Log(entry);
        }

        // The result is built on every path, including failures, and carries the view node's
        // identity so the caller can tell which node the status refers to. Result is assigned
        // before RaiseCompleted so completion observers can read it.
        Result = new ScanDeviceResult(Target, status, new Node
                                                      {
                                                          NodeId = _deviceConfigurationView.NodeId,
                                                          BrowseName = _deviceConfigurationView.BrowseName,
                                                          BrowsePath = _deviceConfigurationView.BrowsePath,
                                                          TypeDefinition = _deviceConfigurationView.TypeDefinition
                                                      });
        RaiseCompleted();
    }
}
