/*
 * Maps each provider's key to its XML converter at construction, then lets callers look up a
 * converter by key and get false when none is registered.
 */
using System.Collections.Generic;

public class ElementRegistry : IProviderLookup
{
    private readonly IDictionary<string, IXmlConverter> convertersLookup =
        new Dictionary<string, IXmlConverter>();

    public ElementRegistry(IEnumerable<INamedProvider> providers)
    {
        foreach (var provider in providers)
        {
            // A repeated key makes Add throw during construction.
            convertersLookup.Add(provider.GetKey(), provider.GetConverter());
        }
    }

    public bool TryGetProvider(string key, out IXmlConverter converter)
    {
        converter = null;
        if (!convertersLookup.ContainsKey(key))
        {
            return false;
        }

        converter = convertersLookup[key];
        return true;
    }
}
