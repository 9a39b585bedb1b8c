/*
 * Records type-to-type mappings and returns the types mapped from a given type.
 */
using System;
using System.Collections.Generic;

public interface ITypeMapper
{
    IEnumerable<Type> GetMappedTypes(Type type);
    void AddMapping(Type fromType, Type toType);
}
