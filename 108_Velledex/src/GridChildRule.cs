/*
 * Registers Vector as the only child item type that a Grid item accepts in the registry.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class GridChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(Grid);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(Vector),
    };
}
