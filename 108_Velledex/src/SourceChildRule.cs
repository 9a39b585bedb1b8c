/*
 * Registers Variable as the only child item type that a Source item accepts.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class SourceChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(Source);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(Variable),
    };
}
