using System.Collections.Generic;

/// <summary>
/// A registry of dependency resolvers.
/// </summary>
public class ResolverRegistry : IActionSourceLocator
{
    /// <summary>
    /// A container of dependency resolvers.
    /// </summary>
    private Dictionary<ReferenceValue, IActionSource> Resolvers { get; set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="resolvers">Collection of resolver to group.</param>
    public ResolverRegistry(IEnumerable<IActionSource> resolvers)
    {
        if (resolvers != null)
        {
            Resolvers = new Dictionary<ReferenceValue, IActionSource>();

            foreach (IActionSource resolver in resolvers)
            {
                foreach (ReferenceValue key in resolver.Actions)
                {
                    // Add throws ArgumentException when two resolvers report equal keys, so each
                    // key must have exactly one resolver.
                    Resolvers.Add(key, resolver);
                }
            }
        }
        else throw new System.ArgumentNullException("resolvers");
    }

    /// <summary>
    /// Returns the resolver for the dependency key. 
    /// Only one resolver is bound.
    /// </summary>
    /// <param name="dependency">The type requested.</param>
    /// <returns>The bound dependency resolver.</returns>
    public IActionSource GetActionSource(ReferenceValue dependency)
    {
        IActionSource found = null;

        foreach (var kVP in Resolvers)
        {
            // Matching is by runtime type, not key equality, so the first entry of the same
            // relation type wins whatever its keyword. Dictionary enumeration order decides which
            // one that is.
            if (kVP.Key.GetType() == dependency.GetType())
            {
                found = kVP.Value;
                break;
            }
        }

        if (found != null)
            return found;

        // A null dependency throws NullReferenceException before reaching here.
        throw new KeyNotFoundException($"Type {dependency} not found when locating the dependency resolver.");
    }
}
