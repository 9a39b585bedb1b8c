/*
 * Gives a Menu the largest child set among these rules: eighteen item types, including nested
 * Menus, RowBreak and ColumnBreak, and Record, ValueArray and List.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Action = Velledex.CCS.Configuration.Interfaces.Items.DDItem.Action;

public class MenuChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(Menu);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(Variable),
        typeof(Bit),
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
        typeof(RowBreak),
        typeof(ColumnBreak),
        typeof(Plugin),
        typeof(Record),
        typeof(ValueArray),
        typeof(List)
    };

}
