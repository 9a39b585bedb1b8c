using Velledex.CCS.Common.Data.ReferenceIdentifier;

/// <summary>
/// A symbol name (moniker) that was translated under a parent item while a UID was built, so a subscription can
/// follow changes of its translation.
/// </summary>
public class IMonikerSubscription : ItemKey
{
    private readonly string moniker;
    private readonly ReferenceIdentifier parent;

    public IMonikerSubscription(string moniker, ReferenceIdentifier parent)
    {
        this.moniker = moniker;
        this.parent = parent;
    }

    /// <summary>The item the moniker was translated under.</summary>
    public ReferenceIdentifier GetMonikerData()
    {
        return parent;
    }

    /// <summary>The moniker.</summary>
    public string GetQualifier()
    {
        return moniker;
    }

    public bool Matches(ItemKey other)
    {
        return other is IMonikerSubscription key && key.moniker == moniker && key.parent.Equals(parent);
    }

    public override bool Equals(object obj)
    {
        return obj is ItemKey key && Matches(key);
    }

    public override int GetHashCode()
    {
        return moniker == null ? 0 : moniker.GetHashCode();
    }
}
