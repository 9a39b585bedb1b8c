/*
 * Lets an EditDisplay item hold only Variable and WriteAsOne items as children in the child rule
 * registry.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class EditDisplayChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(EditDisplay);

    public IEnumerable<Type> GetItemTypes() => new List<Type>
    {
        typeof(Variable),
        typeof(WriteAsOne)
    };
}
