/*
 * Builds the parameter and action lists for a default block menu from a configuration workspace.
 * It calls the configuration manager synchronously by passing each Begin call straight into its
 * End call. GetParameterSet turns each parameter reference into a Record, Variable, List or Array
 * according to its DD item type. For composite items it collects the children through
 * GetChildrenOfCompositeParameter. GetActionSet reads each action's Class attribute to build
 * Action objects. A failed top-level set fetch throws a StatusException, while a failing item is
 * logged and skipped.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Fdi;

using System;
using System.Collections.Generic;
using System.Linq;

using Action = Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces.Action;
using Array = Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces.Array;
using DDItem = Velledex.CCS.Configuration.Interfaces.Items.DDItem;

/// <summary>
/// Class to acts as a wrapper between the CCS Code and CCS Interfaces
/// </summary>
public class DefaultMenuProvider : IDefaultMenuSupport {

    /// <summary>
    /// Configuration Manager Referneces
    /// </summary>
    private readonly IConfigurationManager configurationManager;
    /// <summary>
    /// Workspace used for the child lookups and the attribute requests.
    /// </summary>
    private readonly WorkspaceHandle workspaceHandle;
    /// <summary>
    /// Identifies whose parameter set and action set are requested.
    /// </summary>
    private readonly ReferenceIdentifier referenceIdentifier;
    /// <summary>
    /// Receives every error entry, each tagged with the "General" and "Information Model"
    /// categories.
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="configurationManager">Handle to CCS Configuration manager</param>
    public DefaultMenuProvider(
            IConfigurationManager configurationManager,
            WorkspaceHandle workspaceHandle,
            ReferenceIdentifier referenceIdentifier,
            ILogger logger) {
        // Values are stored as given and are shared by every later call on this instance.
        this.configurationManager = configurationManager;
        this.workspaceHandle = workspaceHandle;
        this.referenceIdentifier = referenceIdentifier;
        this.logger = logger;
    }

    /// <summary>
    /// Method to get parameter from the CCS config workspace
    /// </summary>
    /// <param name="context">handle to CCS call Context</param>
    /// <returns></returns>
    public IEnumerable<Parameter> GetParameterSet(CallContext context) {
        // End is called on the result of Begin, so the call waits for completion; the callback is
        // empty and no state object is passed.
        GetParameterSetResult getParameterSetResult = this.configurationManager.EndGetParameterSet(
                this.configurationManager.BeginGetParameterSet(
                        new GetParameterSetSpecifier(this.referenceIdentifier, context),
                        asyncResult => { },
                        null));

        // A failed fetch of the whole set aborts the method, unlike the per-parameter failures
        // below, which only skip one item.
        if (!getParameterSetResult.Status.IsSuccessful) {
            throw new StatusException(getParameterSetResult.Status);
        }

        List<Parameter> parameters = new List<Parameter>();

        foreach (var reference in getParameterSetResult.Parameters) {
            // Each entry is cast to ParameterReference; any other reference type throws here, and
            // nothing in this method catches it.
            var parameterReference = (ParameterReference)reference;

            // The exact runtime type is compared with ==, so a subclass of one of the DD item
            // types below falls through to the unsupported branch.
            var type = ((Reference) parameterReference).DdItem.GetType();

            // Record children come from the Members attribute, while List and ValueArray children
            // come from Elements.
            if (type == typeof(DDItem.Record)) {
                Record record = new Record() { Name = parameterReference.ParameterName, State = parameterReference };

                IEnumerable<Variable> children;

                var status = this.GetChildrenOfCompositeParameter(
                        AttributeKeyword.Members,
                        context,
                        parameterReference,
                        out children);

                // When the children cannot be read, the whole record is dropped rather than added
                // empty; the helper has already logged why.
                if (!status.IsSuccessful) {
                    continue;
                }

                record.Variables.AddRange(children);
                parameters.Add(record);
            }else if (type == typeof(DDItem.Variable)) {
                // A plain variable has no children and is added as it is.
                Variable variable = new Variable() { Name = parameterReference.ParameterName, State = parameterReference };
                parameters.Add(variable);
            }else if (type == typeof(DDItem.List)) {
                List list = new List() { Name = parameterReference.ParameterName, State = parameterReference };

                IEnumerable<Variable> children;

                var status = this.GetChildrenOfCompositeParameter(
                        AttributeKeyword.Elements,
                        context,
                        parameterReference,
                        out children);

                if (!status.IsSuccessful) {
                    continue;
                }

                list.Variables.AddRange(children);
                parameters.Add(list);
            } else if (type == typeof(DDItem.ValueArray)) {
                // Array here is the block-management type named in the using alias, not
                // System.Array.
                Array array = new Array() { Name = parameterReference.ParameterName, State = parameterReference };

                IEnumerable<Variable> children;

                var status = this.GetChildrenOfCompositeParameter(
                         AttributeKeyword.Elements,
                         context,
                         parameterReference,
                         out children);

                if (!status.IsSuccessful) {
                    continue;
                }

                array.Variables.AddRange(children);
                parameters.Add(array);
            } else {
                // An unsupported item is logged at Error level and left out; the loop then
                // continues with the next reference.
                this.logger.Log(
                        new LogEntry(
                                string.Format("Unsupported DDItem found in Param Set {0}.", type),
                                new List<String>() {
                                    "General",
                                    "Information Model",
                                },
                                null,
                                System.Diagnostics.TraceEventType.Error));
            }
        }

        // The list keeps the order of the parameter set, minus the skipped items, and may be
        // empty.
        return parameters;
    }

    /// <summary>
    /// Resolves a composite parameter's children under the given keyword and maps them to
    /// Variables. It succeeds only when every child is a variable.
    /// </summary>
    private Status GetChildrenOfCompositeParameter(
            AttributeKeyword keyword,
            CallContext context,
            ParameterReference reference,
            out IEnumerable<Variable> results) {
        // results stays null on every failure path, so callers must check the returned status
        // before using it.
        results = null;

        IEnumerable<Reference> resultReferences;

        var status = ConfigurationSynchronousWrapper.TryGetChildren(
                this.workspaceHandle,
                this.configurationManager,
                context,
                (Reference)reference,
                keyword,
                out resultReferences);

        if (!status.IsSuccessful) {
            this.logger.Log(
                    new LogEntry(
                            string.Format(
                                    "Error Getting children for Param {0}",
                                    reference.ParameterName),
                            new List<String>() {
                                    "General",
                                    "Information Model",
                            },
                            null,
                            System.Diagnostics.TraceEventType.Error)
                    {
                        // The failing status is attached to the log entry so that its details
                        // travel with the message.
                        ExtendedProperties = { { "Status", status } },
                    });
            return status;
        }

        List<Variable> foundVariables = new List<Variable>();

        foreach (var child in resultReferences) {
            var ddItem = ((Reference) child).DdItem;

            var variable = ddItem as DDItem.Variable;

            // A single non-variable child fails the whole composite. For example, a record whose
            // second of three members is itself a record is reported as failed, and the first
            // member already collected is discarded.
            if (variable == null) {
                this.logger.Log(
                        new LogEntry(
                                string.Format(
                                        "Building Default Block menu memeber or item of non variable found {0}",
                                        ((Reference) child).DdItem.GetType()),
                                new List<String>() {
                                    "General",
                                    "Information Model",
                                },
                                null,
                                System.Diagnostics.TraceEventType.Error));
                return new Status(
                        StatusCodes.InformationModelStatus.UnusedStatusCode,
                        StatusType.Error,
                        false);
            }

            // The name defaults to the DD item's name, and State keeps the child reference.
            Variable foundVariable = new Variable() { Name = variable.Name, State = (Reference)child };

            var memberReference = child as MemberReference;

            // Children reached through a MemberReference take the member name instead, so record
            // members show their member names.
            if (memberReference != null) {
                foundVariable.Name = memberReference.MemberName;
            }

            foundVariables.Add(foundVariable);
        }

        results = foundVariables;
        // The third argument marks success; GetParameterSet checks only IsSuccessful.
        return new Status(null, StatusType.Error, true);
    }

    /// <summary>
    /// Method to GetActions from Config WS
    /// </summary>
    /// <param name="context">handle to CCS call Context</param>
    /// <returns></returns>
    public IEnumerable<Action> GetActionSet(CallContext context) {
        // Uses the same blocking Begin/End pattern as GetParameterSet, here for the action set.
        GetActionSetResult getActionSetResult = this.configurationManager.EndGetActionSet(
                this.configurationManager.BeginGetActionSet(
                        new GetActionSetSpecifier(this.referenceIdentifier, context),
                        asyncResult => { },
                        null));

        if (!getActionSetResult.Status.IsSuccessful) {
            throw new StatusException(getActionSetResult.Status);
        }

        List<Action> actions = new List<Action>();

        foreach (var actionReference in getActionSetResult.Actions) {
            // Each action is handled inside its own try block, so any exception skips only that
            // action.
            try {
                GetAttributesResult attributeReferences;

                // Only the Class attribute is requested.
                attributeReferences = this.configurationManager.EndGetAttributes(
                        this.configurationManager.BeginGetAttributes(
                                new GetAttributesSpecifier(
                                        actionReference.Identifier,
                                        this.workspaceHandle,
                                        new List<AttributeSpecifier>() { new AttributeSpecifier(AttributeNameEnum.Class) },
                                        context),
                                asyncResult => { },
                                null));

                // This exception is caught below, and its status goes into the log entry.
                if (!attributeReferences.Status.IsSuccessful) {
                    throw new StatusException(attributeReferences.Status);
                }

                // If the Class attribute's own status fails, the action is still added with the
                // default ClassEnum value.
                Velledex.CCS.Common.Data.ClassEnum classEnum = default(ClassEnum);

                // Single throws when the results hold no Class entry or more than one; the catch
                // block then skips the action.
                AttributeResult attributeResult = attributeReferences.AttributeResults.Single(
                        possibleAttributeResult =>
                                possibleAttributeResult.AttributeName == AttributeNameEnum.Class);

                if (attributeResult.Status.IsSuccessful) {
                    // Value is cast to ClassEnum; a value of another type throws and the action is
                    // skipped.
                    classEnum = (ClassEnum)attributeResult.Value;
                }

                // The action's DD item must be a DDItem.Action; a different item type throws here,
                // and the catch block logs it and skips the action.
                Action action = new Action {
                        Class = classEnum,
                        Name = ((DDItem.Action)actionReference.DdItem).Name,
                        State = actionReference,
                };

                actions.Add(action);
            } catch (Exception exception) {
                // A generic failure status is used unless the exception carries its own status.
                Status status = new Status(
                    StatusCodes.InformationModelStatus.UnusedStatusCode,
                    StatusType.Error,
                    false);

                StatusException statusException = exception as StatusException;

                if (statusException != null) {
                    status = statusException.Status;
                }

                // The message uses the action's name only when the DD item really is an action;
                // otherwise it logs the item itself, so logging does not repeat a failed cast.
                this.logger.Log(
                        new LogEntry(
                                string.Format(
                                        "Unhandled exception fetching action class for action {0}.",
                                        actionReference.DdItem is DDItem.Action
                                                ? (object)((DDItem.Action)actionReference.DdItem).Name
                                                : actionReference.DdItem),
                                new List<String>() {
                                    "General",
                                    "Information Model",
                                },
                                null,
                                System.Diagnostics.TraceEventType.Error)
                        {
                            ExtendedProperties = {
                                    { "Exception", exception },
                                    { "Status", status },
                            },
                        });
            }
        }

        // Actions come back in set order, leaving out those that failed.
        return actions;
    }
}
