/*
 * Lists the twelve item types a Collection accepts as children, including nested Collections as
 * well as Chart, Menu and Plugin items.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Action = Velledex.CCS.Configuration.Interfaces.Items.DDItem.Action;

public class CollectionChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(Collection);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(Variable),
        typeof(ConstantItem),
        typeof(Collection),
        typeof(Chart),
        typeof(Grid),
        typeof(Graph),
        typeof(Menu),
        typeof(EditDisplay),
        typeof(Action),
        typeof(Image),
        typeof(WriteAsOne),
        typeof(Plugin),
    };
}
