/*
 * Registers Source as the only child item type that a Chart item accepts in the child rule
 * registry.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class ChartChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(Chart);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(Source)
    };
}
