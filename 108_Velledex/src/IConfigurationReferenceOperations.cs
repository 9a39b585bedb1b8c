using System;

/// <summary>
/// A configuration node whose attribute reads tell which device items they rested on: the node raises
/// ReadInfoChanged with that read info when a read completes, so a subscriber (the publisher of its UID or
/// value) can follow those items.
/// </summary>
public interface IConfigurationReferenceOperations
{
    /// <summary>
    /// Raised with the read info of a completed read.
    /// </summary>
    event EventHandler<ValueEventArgs<AttributeReadInfo>> ReadInfoChanged;
}
