/*
 * Thread-safe map from a type to the ordered, duplicate-free list of types registered against it,
 * with every dictionary access made under a lock on the dictionary.
 */
using System;
using System.Collections.Generic;

public class TypeRelationCache : ITypeLookup
{
    private readonly Dictionary<Type, List<Type>> _cache;

    public TypeRelationCache()
    {
        _cache = new Dictionary<Type, List<Type>>();
    }

    /// <inheritdoc />
    public IEnumerable<Type> GetRegisteredTypes(Type type)
    {
        // An unregistered type yields a fresh empty list rather than null.
        var types = new List<Type>();
        lock (_cache)
        {
            if (_cache.ContainsKey(type))
            {
                types = _cache[type];
            }
        }

        return types;
    }
    
    /// <inheritdoc />
    public void RegisterMapping(Type type, Type newType)
    {
        List<Type> types;
        bool isNew = false;

        lock (_cache)
        {
            if (!_cache.TryGetValue(type, out types))
            {
                types = new List<Type>();
                isNew = true;
            }

            // Registering the same pair twice is a no-op, which keeps each list free of
            // duplicates.
            if (types.Exists(t => t == newType))
            {
                return;
            }

            types.Add(newType);

            // A new list enters the dictionary only after its first item has been added.
            if (isNew)
            {
                _cache.Add(type, types);
            }
        }
    }
}
