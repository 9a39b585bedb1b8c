/*
 * Lets a List hold Variable, List, ValueArray, Record and Collection children, so Lists and
 * ValueArrays can nest within each other.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class ListChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(List);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(Variable),
        typeof(List),
        typeof(ValueArray),
        typeof(Record),
        typeof(Collection),
    };
}
