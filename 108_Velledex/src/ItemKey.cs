/// <summary>
/// Key of one item a UID read depends on (an attribute, a collection, a moniker or a value of a DD item); the
/// outbound subscription handler subscribes one configuration change per key and keeps the keys it could not find.
/// </summary>
public interface ItemKey
{
    /// <summary>
    /// True when the other key names the same item: same kind, same qualifier and an equal reference identifier.
    /// </summary>
    bool Matches(ItemKey other);
}
