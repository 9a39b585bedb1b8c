using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;

/// <summary>
/// Locates the <see cref="IReferenceBuilder"/> specialization for processing
/// container types.
/// </summary>
public class ReferenceBuilderLocator : IReferenceBuilderLocator
{
    #region Private Properties
    /// <summary>
    /// Gets or sets the dictionary of reference builders.
    /// </summary>
    private Dictionary<ItemTypeEnum, IReferenceBuilder> ReferenceBuilders { get; set; }
    #endregion


    #region Constructor
    /// <summary>Initializes a new instance.</summary>
    /// <param name="builders">The collection of reference builders.</param>
    public ReferenceBuilderLocator(IEnumerable<IReferenceBuilder> builders)
    {
        // One builder may register under several container types, and each type maps to exactly
        // one builder.
        if (builders == null) throw new ArgumentNullException("builders");
        this.ReferenceBuilders = new Dictionary<ItemTypeEnum, IReferenceBuilder>();
        foreach (var builder in builders)
        {
            foreach (var itemType in builder.ContainerItemTypes)
            {
                // Add throws ArgumentException when two builders claim the same container type, so
                // overlaps fail at construction.
                this.ReferenceBuilders.Add(itemType, builder);
            }
        }
    }
    #endregion


    #region Public Methods
    /// <summary>Gets the specialized builder associated with the type.</summary>
    /// <param name="resolvedItemType">The resolved item type.</param>
    /// <returns>The <see cref="IReferenceBuilder"/></returns>
    public IReferenceBuilder GetReferenceBuilder(ItemTypeEnum resolvedItemType)
    {
        IReferenceBuilder builder;
        // A type that no builder claimed throws KeyNotFoundException instead of returning null.
        if (!this.ReferenceBuilders.TryGetValue(resolvedItemType, out builder))
            throw new KeyNotFoundException(string.Format("Type {0} not found when locating the reference builder.", resolvedItemType));
        return builder;
    }
    #endregion
}
