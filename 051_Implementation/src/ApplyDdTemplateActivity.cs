/*
 * Runs the DD template operation on a configure node as an asynchronous activity, using the
 * template name from the specifier. Invoke resolves the node by the specifier's relative path,
 * requires it to be a ConfigureNodeBase whose access control node is in Editing mode, and then
 * starts BeginGetDdTemplateByName with ReadCallback as the continuation. If a check fails before
 * that call, Invoke sets an error result, logs it and raises completion itself. ReadCallback ends
 * the call, turns any exception into a status, builds the result with the node's identity and
 * raises completion. The node field carries state from Invoke to the callback.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System;
using System.Diagnostics;

public class ApplyDdTemplateActivity : NodeActivityBase
{
    /// <summary>
    /// Null until Invoke resolves it. ReadCallback reads it later to end the call and describe the
    /// node in the result.
    /// </summary>
    private ConfigureNodeBase node;

    private readonly IAddressSpace addressSpace;

    private readonly ILogger logger;

    /// <summary>
    /// Hides the base Specifier with a typed view. The getter returns null if the base holds
    /// another specifier type, and the setter stores through SetNodeSpecifier.
    /// </summary>
    private new ApplyDdTemplateSpecifier Specifier
    {
        get { return base.Specifier as ApplyDdTemplateSpecifier; }
        set { base.SetNodeSpecifier(value); }
    }

    /// <summary>
    /// The specifier must not be null, because the base initializer reads specifier.Id before this
    /// body runs.
    /// </summary>
    public ApplyDdTemplateActivity(IAddressSpace addressSpace, ApplyDdTemplateSpecifier specifier, IAsyncResult asyncResult, ILogger logger) : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        this.addressSpace = addressSpace;
        this.Specifier = specifier;
        this.logger = logger;
    }

    public override void Invoke()
    {
        try
        {
            // The `as` cast gives null for any node that is not a ConfigureNodeBase, so the check
            // below reports it as a status instead of a cast exception.
            this.node = this.addressSpace.GetNode(base.Specifier.NodeRelativePath, base.Specifier.CallContext) as ConfigureNodeBase;

            if (this.node == null)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.NodeNotViewNode), "Node must be ViewControl node to perform Apply DD Template activity.");
            }

            // This cast throws InvalidCastException if the node is not an IViewNode or its
            // AccessControlNode is not an IEditableNode; the general catch reports that
            // case.
            var deviceNode = (IEditableNode)((IViewNode)this.node).AccessControlNode;

            // The template is requested only while the device node is in Editing mode. Any other
            // edit state fails with DeviceNodeOutOfEditMode.
            if (deviceNode.GetEditMode() != Velledex.CCS.Common.Data.EditModeState.Editing)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.DeviceNodeOutOfEditMode), "Must be in EditMode in order to apply a DD Template.");
            }

            // Set the DD Template.
            this.node.BeginGetDdTemplateByName(this.Specifier.TemplateName, this.Specifier.CallContext, this.ReadCallback, null);
        }
        catch (StatusException ex)
        {
            // The result carries no node data, because the node may not have been resolved when
            // the failure happened.
            this.Result = new ApplyDdTemplateResult(this.Target, ex.Status, null);

            var logEntry = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", TraceEventType.Error);
            logEntry.Categories.Add("General");
            logEntry.Categories.Add("Information Model");
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.logger.Log(logEntry);

            // No callback will run on this path, so completion must be raised here or callers of
            // the activity would never be signalled.
            base.RaiseCompleted();
        }
        catch (Exception ex)
        {
            // Unexpected exceptions, such as the cast failures above, are reported with a default
            // Status. The exception itself appears only in the log entry.
            this.Result = new ApplyDdTemplateResult(this.Target, new Status(), null);

            var logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for Apply DD Template activity.", TraceEventType.Error);
            logEntry.Categories.Add("General");
            logEntry.Categories.Add("Information Model");
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.logger.Log(logEntry);

            base.RaiseCompleted();
        }
    }

    private void ReadCallback(IAsyncResult ar)
    {
        Status status;

        try
        {
            // Exceptions from ending the asynchronous call are caught below, so the activity
            // always reaches completion.
            status = this.node.EndInvokeStatus(ar);
        }
        catch (StatusException ex)
        {
            status = ex.Status;

            var logEntry = new LogEntry("ReadCallback() ended unsuccessfully with statusException.", TraceEventType.Error);
            logEntry.Categories.Add("General");
            logEntry.Categories.Add("Information Model");
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.logger.Log(logEntry);
        }
        catch (Exception ex)
        {
            // A default Status stands for any failure that is not a StatusException, as in Invoke.
            status = new Status();

            var logEntry = new LogEntry("Unhandled exception occurred while executing ReadCallback() for Apply DD Template activity.", TraceEventType.Error);
            logEntry.Categories.Add("General");
            logEntry.Categories.Add("Information Model");
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.logger.Log(logEntry);
        }

        // The node is non-null here: the callback is registered only after Invoke has resolved and
        // checked it. Only the identity fields are copied into a new data Node.
        var applyDdTemplateResult = new ApplyDdTemplateResult(
                                this.Target,
                                status,
                                new Velledex.CCS.InformationModel.Data.Node()
                                {
                                    NodeId = node.NodeId,
                                    BrowseName = node.BrowseName,
                                    BrowsePath = node.BrowsePath,
                                    TypeDefinition = node.TypeDefinition,
                                });

        this.Result = applyDdTemplateResult;
        // Result is assigned before completion is raised, so anything reacting to completion sees
        // the final result.
        base.RaiseCompleted();
    }
}
