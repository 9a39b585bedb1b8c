/*
 * Registers type-to-type mappings and returns the types registered for a given type.
 */
using System;
using System.Collections.Generic;

public interface ITypeLookup
{
    IEnumerable<Type> GetRegisteredTypes(Type type);
    void RegisterMapping(Type fromType, Type toType);
}
