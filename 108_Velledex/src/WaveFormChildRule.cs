/*
 * Lets a WaveForm hold only ConstantItem and Variable children, and the order of the list does not
 * affect matching.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class WaveFormChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(WaveForm);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(ConstantItem),
        typeof(Variable),
    };
}
