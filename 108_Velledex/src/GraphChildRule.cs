/*
 * Registers WaveForm as the only child item type that a Graph item accepts in the registry.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class GraphChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(Graph);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(WaveForm),
    };
}
