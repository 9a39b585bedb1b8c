using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Resolves an unscaled value dependency to the item's own reference identifier, with no lookup.
/// </summary>
public class UnscaledValueResolver : DependencyResolverBase
{
    private IEnumerable<DependencyRelationBase> _itemTypes;
    private readonly ILogger _logger;
    private readonly DependencyEvaluator relationsDependencyResolverCommonManager;

    public IEnumerable<DependencyRelationBase> Dependencies
    {
        get => _itemTypes;
        set => _itemTypes = value;
    }

    public UnscaledValueResolver(ILogger logger, DependencyEvaluator relationsDependencyResolverCommonManager)
    {
        if (relationsDependencyResolverCommonManager == null)
        {
            throw new ArgumentException("RelationsDependencyResolver");
        }

        // All UnscaledValueDependency instances compare equal, so this single entry matches any of
        // them.
        Dependencies = new List<DependencyRelationBase>() {new UnscaledValueDependency() };

        _logger = logger;
        this.relationsDependencyResolverCommonManager = relationsDependencyResolverCommonManager;
    }

    public DependencyResult ResolveDependencies(ICallContextManager callContextManager, DataItemContext dependencyRecorder,  CallHandleContext callHandleContext)
    {
        // Throws InvalidCastException unless the item identifier is an
        // IdedValueItemReferenceIdentifier, and NullReferenceException if dependencyRecorder is
        // null.
        IdedValueItemReferenceIdentifier referenceIdentifier = (IdedValueItemReferenceIdentifier)dependencyRecorder.ItemReferenceIdentifier;
        var referenceIdentifierList = new List<IdedValueItemReferenceIdentifier>() { referenceIdentifier };
        return relationsDependencyResolverCommonManager.AddCallbackAndCreateResult(callContextManager, callHandleContext, referenceIdentifierList, true, _logger);
    }

    public bool Contains(object item)
    {
        if (item is DependencyRelationBase)
        {
            foreach (var dependency in Dependencies)
            {
                // DependencyRelationBase's equality is used here, not the derived operator, since
                // both sides are typed as the base class.
                if (dependency == (DependencyRelationBase)item)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
