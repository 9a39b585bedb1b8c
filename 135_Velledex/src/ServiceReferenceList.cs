using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;

/// <summary>
/// A service reference that holds further service references.
/// </summary>
/// <seealso cref="EddServiceReference" />
public class ServiceReferenceList : EddServiceReference
{
    private IEnumerable<EddServiceReference> items;

    /// <summary>
    /// Gets the contained service references.
    /// </summary>
    /// <returns>
    /// The contained service references.
    /// </returns>
    public IEnumerable<EddServiceReference> GetItems()
    {
        return this.items;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceReferenceList"/> class.
    /// </summary>
    /// <param name="identifier">The service reference identifier.</param>
    /// <param name="features">The features.</param>
    /// <param name="vectorItems">The contained service references.</param>
    public ServiceReferenceList(EddServiceReferenceIdentifier identifier, IDictionary<FeatureType, IFeature> features, IEnumerable<EddServiceReference> vectorItems)
        : base(identifier, features)
    {
        // Null items are rejected, but an empty sequence is accepted. The sequence is stored as
        // given, not copied, so later changes to it or deferred enumeration show through GetItems.
        if (null == vectorItems)
        {
            throw new ArgumentNullException("vectorItems");
        }

        this.items = vectorItems;
    }
}
