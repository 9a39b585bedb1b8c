/*
 * Resolves three named top-level functional groups, Configure, Diagnostics and ProcessVariables,
 * beneath a base node. Failures are reported as SingleResult statuses instead of exceptions. Each
 * public getter passes a fixed key to one private helper. The helper first reads the base node's
 * RelativeBrowsePath attribute for that key. It then joins the returned value to the base node's
 * browse path and asks the factory to build the group, using the inherited ModelContext and the
 * stored system id. A failed attribute read returns at once with the attribute's status as the
 * cause. Exceptions from the factory step are logged at Error level and turned into a failed
 * result tagged UnableToCreateTopLevelFunctionalGroup.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class TopLevelFunctionalGroupProvider : Model, ITopLevelFunctionalGroupsAlias
{
    private readonly IBaseNode baseNode;
    private readonly ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory;
    private readonly SystemId systemId;
    /// <summary>
    /// The logger is used only when the factory call throws.
    /// </summary>
    protected ILogger Logger { get; private set; }

    public TopLevelFunctionalGroupProvider(IBaseNode baseNode, ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, IActivityManager activityManager, ILogger logger, IModelContext modelContext, SystemId systemId) : base(activityManager, modelContext)
    {
        if (baseNode == null)
            throw new ArgumentNullException(string.Format("baseNode is null"));
        if (topLevelFunctionalGroupFactory == null)
            throw new ArgumentNullException(string.Format("topLevelFunctionalGroupFactory is null"));
        if (logger == null)
            throw new ArgumentNullException(string.Format("logger is null"));

        this.baseNode = baseNode;
        this.topLevelFunctionalGroupFactory = topLevelFunctionalGroupFactory;
        this.systemId = systemId;
        this.Logger = logger;
    }

    public SingleResult<ITopLevelFunctionalGroup> GetConfigureFunctionalGroup()
    {
        return GetTopLevelFunctionalGroup("Configure");
    }

    public SingleResult<ITopLevelFunctionalGroup> GetDiagnosticFunctionalGroup()
    {
        return GetTopLevelFunctionalGroup("Diagnostics");
    }

    public SingleResult<ITopLevelFunctionalGroup> GetProcessVariablesFunctionalGroup()
    {
        return GetTopLevelFunctionalGroup("ProcessVariables");
    }

    /// <summary>
    /// Every call reads the attribute and builds a new group object; nothing is cached between
    /// calls.
    /// </summary>
    private SingleResult<ITopLevelFunctionalGroup> GetTopLevelFunctionalGroup(string key)
    {
        SingleResult<ITopLevelFunctionalGroup> functionalGroupResult;

        // For example, key "Diagnostics" gives "/Diagnostics", which is passed with the attribute
        // name to GetAttribute.
        string relativePath = "/" + key;
        var relativeBrowsePathResult = this.baseNode.GetAttribute("RelativeBrowsePath", relativePath);
        
        // The early return keeps the attribute's own failure status as the cause. This path writes
        // no log entry.
        if (!relativeBrowsePathResult.Status.IsSuccessful)
        {
            functionalGroupResult = new SingleResult<ITopLevelFunctionalGroup>(relativeBrowsePathResult.Status, ClientStatus.UnableToCreateTopLevelFunctionalGroup);
            return functionalGroupResult;
        }
        
        try
        {
            // The full path is the base path, a slash, and the attribute value. For example, base
            // path "/Root/Dev" with value "Diag" gives "/Root/Dev/Diag".
            ITopLevelFunctionalGroup topLevelFunctionalGroup = topLevelFunctionalGroupFactory.CreateTopLevelFunctionalGroupByPath(baseNode.BrowsePath + "/" + relativeBrowsePathResult.Data.Value, ModelContext, systemId);
            functionalGroupResult = new SingleResult<ITopLevelFunctionalGroup>(topLevelFunctionalGroup);

        }
        catch (StatusException se)
        {
            // A StatusException keeps its status as the cause of the failed result.
            functionalGroupResult = new SingleResult<ITopLevelFunctionalGroup>(se.Status, ClientStatus.UnableToCreateTopLevelFunctionalGroup);
            var logEvent = new LogEntry(
                $"A StatusException occurred when attempting to creating a {key} TopLevelFunctionalGroup from the IView {this.baseNode} with BrowsePath {this.baseNode.BrowsePath}", new List<string> { "General", "Client" },
                new Dictionary<string, object>() { { "StatusException", se } }, TraceEventType.Error);
            Logger.Log(logEvent);
        }
        catch (Exception e)
        {
            // Any other exception leaves the cause status null. The exception itself appears only
            // in the log entry.
            functionalGroupResult = new SingleResult<ITopLevelFunctionalGroup>(null, ClientStatus.UnableToCreateTopLevelFunctionalGroup);
            var logEvent = new LogEntry(
                $"An Exception occurred when attempting to creating a {key} TopLevelFunctionalGroup from the IView {this.baseNode} with BrowsePath {this.baseNode.BrowsePath}", new List<string> { "General", "Client" },
                new Dictionary<string, object>() { { "Exception", e } }, TraceEventType.Error);
            Logger.Log(logEvent);
        }

        return functionalGroupResult;
    }
}
