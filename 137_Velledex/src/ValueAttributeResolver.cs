/*
 * Resolves a value-attribute dependency without a call action factory. Create checks the item,
 * rebuilds a full value reference from the item's resolved type and value access key, and returns
 * it as the only dependency alongside an empty second list. Actions advertises one
 * ValueAttributeDependency.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Fdi.Core;

public class ValueAttributeResolver : IActionSource
{
    private IEnumerable<ReferenceValue> _itemTypes; 

    public IEnumerable<ReferenceValue> Actions
    {
        get => _itemTypes;
        set => _itemTypes = value;
    }

    public ValueAttributeResolver()
    {
        Actions = new List<ReferenceValue>() {new ValueAttributeDependency() };
    }

    public ReferenceItemLists Create(ICallContextManager callContextManager, ItemIdentity dependencyRecorder, CallHandleContext callHandleContext)
    {
        IdedValueItemReferenceIdentifier dataId = null;

        // Before any reference is built, a null item raises ArgumentNullException, and a reference
        // of any other identifier type raises ArgumentException.
        if(dependencyRecorder != null)
        {
            dataId = dependencyRecorder.Reference as IdedValueItemReferenceIdentifier;
            if(dataId == null)
            {
                throw new ArgumentException("referenceIdentifier is not a IdedValueItemReferenceIdentifier.");
            }

        }
        else
        {
            throw new ArgumentNullException(nameof(dataId));
        }

        // The identifier must also be a DdItemReferenceIdentifier, or this cast throws
        // InvalidCastException; ValueAccessKey is passed as both the second and third arguments.
        var valueReferenceIdentifier = new ReferenceIdentifierBuilder().MakeFullValueReferenceIdentifier(((DdItemReferenceIdentifier)dataId).ResolvedItemType, dataId.ValueAccessKey, dataId.ValueAccessKey);

        var dependencyList = new List<IdedValueItemReferenceIdentifier>() { valueReferenceIdentifier };
        var datasToInvalidate = new List<IdedValueItemReferenceIdentifier>();
        return new ReferenceItemLists(dependencyList, datasToInvalidate);
    }
}
