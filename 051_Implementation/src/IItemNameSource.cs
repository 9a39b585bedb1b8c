using System.Collections.Generic;

/// <summary>
/// Provides the names of items.
/// </summary>
public interface IItemNameSource
{
    /// <summary>
    /// Names of the items provided by this source.
    /// </summary>
    ICollection<string> ItemNames { get; }
}
