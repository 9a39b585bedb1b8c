/*
 * Resolves a moniker-based dependency. Create turns the item's reference, workspace and moniker
 * into a TranslateMonikerSpecifier and asks the reference list builder to resolve it. It then
 * hands whatever the call context's dependency recorder has collected to the call action factory.
 * A failed resolution status is only logged; the method still proceeds and builds the action from
 * the recorded dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public class RelationsDependencyResolver3 : IActionSource
{
    private IEnumerable<ReferenceValue> _itemTypes;
    private readonly IReferenceListBuilder referenceListBuilder;
    private readonly ILogger _logger;
    private readonly ICallActionFactory _relationsDependencyResolverCommonManager;

    public IEnumerable<ReferenceValue> Actions
    {
        get => _itemTypes;
        private set => _itemTypes = value;
    }

    public RelationsDependencyResolver3(IReferenceListBuilder referenceListBuilder, ILogger logger, ICallActionFactory relationsDependencyResolverCommonManager)
    {
        if (referenceListBuilder == null)
        {
            throw new ArgumentNullException(nameof(referenceListBuilder));
        }

        if (relationsDependencyResolverCommonManager == null)
        {
            throw new ArgumentException("RelationsDependencyResolver");
        }

        // Actions lists the single dependency kind this source handles; matching against it uses
        // MonikerDependency equality, which compares monikers.
        Actions = new List<ReferenceValue>() {new MonikerDependency("") };
        
        this.referenceListBuilder = referenceListBuilder;
        _logger = logger;
        _relationsDependencyResolverCommonManager =  relationsDependencyResolverCommonManager;
    }

    public ReferenceItemLists Create(ICallContextManager callContextManager, ItemIdentity dependencyRecorder,  CallHandleContext callHandleContext)
    {
        if (dependencyRecorder == null)
        {
            throw new ArgumentNullException("dataId");
        }

        var referenceIdentifier = dependencyRecorder.Reference;
        // The item's Value must be a MonikerDependency; any other type makes this cast throw
        // InvalidCastException.
        var memberId = ((MonikerDependency)dependencyRecorder.Value).Moniker;
        var translateMonikerSpecifier = new TranslateMonikerSpecifier(
            referenceIdentifier, dependencyRecorder.Workspace,
            memberId, callHandleContext.Context);

        // This one call context supplies both the dependency count for the error log and the list
        // passed to the factory.
        var callContext = callContextManager.GetCallContext(callHandleContext.CallHandle);

        var result = referenceListBuilder.GetParameterByMoniker(translateMonikerSpecifier, callHandleContext);
        // A failed status throws nothing; the log entry carries the status under the Status key,
        // in the General and Configuration categories.
        if (!result.Status.IsSuccessful)
        {
            var errMsg = string.Format("Bad status when trying to resolve dependencies - dependency count - [{0}]",  callContext.DependencyRecorder.DependencyList.Count());

            var logEntry = new LogEntry(errMsg,
                new List<string>() { "General", "Configuration" },
                new Dictionary<string, object> { { "Status", result.Status } });
            _logger.Log(logEntry);
        }
        
        // ToList snapshots the recorded dependencies at this point. False is passed as the
        // factory's fourth argument, whereas UnscaledValueResolver passes true.
        var dependencyList = callContext.DependencyRecorder.DependencyList.ToList();
        return _relationsDependencyResolverCommonManager.CreateCallAction(callContextManager, callHandleContext, dependencyList, false, _logger);
    }
}
