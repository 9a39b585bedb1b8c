using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

/// <summary>
/// Base of the FF request items: the value references an item writes and the value references a
/// reply to it carries.
/// </summary>
public abstract class ValueItemProviderBase
{
    /// <summary>
    /// Gets the value references the item writes.
    /// </summary>
    public abstract IEnumerable<IdedValueItemReferenceIdentifier> GetValueItems { get; }

    /// <summary>
    /// Gets the value references a read of the item returns, in reply order.
    /// </summary>
    public abstract IEnumerable<IdedValueItemReferenceIdentifier> GetAllValueItems { get; }
}
