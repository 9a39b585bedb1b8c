/*
 * Contract that exposes one Type and an enumerable of Types.
 */
using System;
using System.Collections.Generic;

public interface ITypeCollectionProvider
{
    Type GetItemType();
    IEnumerable<Type> GetItemTypes();
}
