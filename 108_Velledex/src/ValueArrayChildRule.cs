/*
 * Lets a ValueArray hold the same five child types as a List: Variable, List, ValueArray, Record
 * and Collection.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class ValueArrayChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(ValueArray);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(Variable),
        typeof(List),
        typeof(ValueArray),
        typeof(Record),
        typeof(Collection),
    };
}
