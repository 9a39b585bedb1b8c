using Velledex.CCS.Common.Data.ReferenceIdentifier;

/// <summary>
/// A variable whose value was read while a UID was built, so a subscription can follow changes of the value.
/// </summary>
public class IValueSubscription : ItemKey
{
    private readonly DdItemReferenceIdentifier identifier;

    public IValueSubscription(DdItemReferenceIdentifier identifier)
    {
        this.identifier = identifier;
    }

    /// <summary>The variable whose value was read.</summary>
    public DdItemReferenceIdentifier GetMonikerData()
    {
        return identifier;
    }

    public bool Matches(ItemKey other)
    {
        return other is IValueSubscription key && key.identifier.Equals(identifier);
    }

    public override bool Equals(object obj)
    {
        return obj is ItemKey key && Matches(key);
    }

    public override int GetHashCode()
    {
        return 0;
    }
}
