/*
 * Registers Variable as the only child item type that a Record item accepts.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class RecordChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(Record);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(Variable),
    };
}
