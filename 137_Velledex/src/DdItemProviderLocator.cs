using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;

/// <summary>Locates the <see cref="IDdItemProvider" /> specialization for
/// processing DD item types.</summary>
public class DdItemProviderLocator : IDdItemProviderLocator
{
    #region Private Properties

    /// <summary>
    /// Gets or sets the dictionary of targert types and providers
    /// </summary>
    private Dictionary<ItemTypeEnum, IDdItemProvider> Providers { get; set; }

    #endregion

    #region Constructor

    /// <summary>Initializes a new instance</summary>
    /// <param name="providers">Collection of dd item providers.</param>
    public DdItemProviderLocator(IEnumerable<IDdItemProvider> providers)
    {
        // Each provider registers under its own ItemType, so the map holds one provider per item
        // type.
        if (providers == null) throw new ArgumentNullException("providers");
        this.Providers = new Dictionary<ItemTypeEnum, IDdItemProvider>();
        foreach (var provider in providers)
        {
            // Dictionary.Add throws ArgumentException if two providers share an ItemType, so
            // duplicates fail at construction.
            this.Providers.Add(provider.ItemType, provider);
        }
    }

    #endregion

    #region Public Methods

    /// <summary>Gets the specialized provider associated with a value.</summary>
    /// <param name="resolvedItemType">The resolved item type.</param>
    /// <returns>The <see cref="IDdItemProvider"/></returns>
    public IDdItemProvider GetDdItemProvider(ItemTypeEnum resolvedItemType)
    {
        IDdItemProvider provider;
        // An unknown type throws KeyNotFoundException, so callers never receive a null provider.
        if (!this.Providers.TryGetValue(resolvedItemType, out provider))
            throw new KeyNotFoundException(string.Format("Type {0} not found when locating the dd item provider.",
                resolvedItemType));
        return provider;
    }
    #endregion
}
