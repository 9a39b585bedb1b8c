/*
 * Creates Graph items named from their service reference, along with their reference identifiers.
 * CreateDdItem converts the SymbolName feature value to a string and passes it to the Graph
 * constructor. CreateDdItemReferenceIdentifier guards both keys, merges them with the inherited
 * BuildCompoundKey, and returns an IdedNonValueItemReferenceIdentifier of type Graph.
 */
using System;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Fdi.Core;

public class GraphFactory : DdItemProvider
{
    /// <summary>
    /// Constructor for GraphFactory.
    /// </summary>
    public GraphFactory()
    {
        SetItemType(ItemTypeEnum.Graph);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // A null reference, a null feature or a null Value surfaces here as
        // NullReferenceException, because each is dereferenced in turn.
        return new Graph(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString());
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier)
    {
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException("childAttributeAccessKey");
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }
        // Both null checks have already passed at this point, so the combined key is built from
        // two present inputs.
        CompoundKey groupKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        return new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Graph, groupKey);
    }
}
