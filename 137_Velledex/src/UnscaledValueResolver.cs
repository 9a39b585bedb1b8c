/*
 * Supplies call actions for unscaled-value dependencies. Actions advertises one
 * UnscaledValueDependency, and Create wraps the item's reference in a one-element list and hands
 * it to the call action factory. Contains reports whether a given value matches any advertised
 * action.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Fdi.Core;

public class UnscaledValueResolver : IActionSource
{
    private IEnumerable<ReferenceValue> _itemTypes;
    private readonly ILogger _logger;
    private readonly ICallActionFactory relationsDependencyResolverCommonManager;

    public IEnumerable<ReferenceValue> Actions
    {
        get => _itemTypes;
        set => _itemTypes = value;
    }

    public UnscaledValueResolver(ILogger logger, ICallActionFactory relationsDependencyResolverCommonManager)
    {
        if (relationsDependencyResolverCommonManager == null)
        {
            throw new ArgumentException("RelationsDependencyResolver");
        }

        Actions = new List<ReferenceValue>() {new UnscaledValueDependency() };

        _logger = logger;
        this.relationsDependencyResolverCommonManager = relationsDependencyResolverCommonManager;
    }

    /// <summary>
    /// The item's Reference must be an IdedValueItemReferenceIdentifier, or the cast throws
    /// InvalidCastException. The factory receives true as its fourth argument, where
    /// RelationsDependencyResolver3 passes false.
    /// </summary>
    public ReferenceItemLists Create(ICallContextManager callContextManager, ItemIdentity dependencyRecorder,  CallHandleContext callHandleContext)
    {
        IdedValueItemReferenceIdentifier referenceIdentifier = (IdedValueItemReferenceIdentifier)dependencyRecorder.Reference;
        var referenceIdentifierList = new List<IdedValueItemReferenceIdentifier>() { referenceIdentifier };
        return relationsDependencyResolverCommonManager.CreateCallAction(callContextManager, callHandleContext, referenceIdentifierList, true, _logger);
    }

    /// <summary>
    /// Returns false for null or any item that is not a ReferenceValue, since the is test fails for
    /// both. Otherwise it returns true on the first advertised action that compares equal.
    /// </summary>
    public bool Contains(object item)
    {
        if (item is ReferenceValue)
        {
            foreach (var dependency in Actions)
            {
                // ReferenceValue's equality is used here, not the derived operator, since
                // both sides are typed as the base class.
                if (dependency == (ReferenceValue)item)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
