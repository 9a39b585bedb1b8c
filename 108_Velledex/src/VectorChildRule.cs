/*
 * Lets a Vector hold Variable, Bit, ConstantItem and Image items as children when the registry
 * checks a child's type.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class VectorChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(Vector);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(Variable),
        typeof(Bit),
        typeof(ConstantItem),
        typeof(Image),
    };
}
