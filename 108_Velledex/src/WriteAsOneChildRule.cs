/*
 * Registers Variable as the only child item type that a WriteAsOne item accepts.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class WriteAsOneChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(WriteAsOne);

    public IEnumerable<Type> GetItemTypes() => new List<Type>
    {
        typeof(Variable)
    };
}
