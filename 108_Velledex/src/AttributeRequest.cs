using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

/// <summary>
/// A collection of a DD item (its children under a keyword such as Members or Items) that was read while a UID was
/// built, so a subscription can follow changes of that collection.
/// </summary>
public class AttributeRequest : ItemKey
{
    private readonly AttributeKeyword keyword;
    private readonly DdItemReferenceIdentifier identifier;

    public AttributeRequest(AttributeKeyword keyword, DdItemReferenceIdentifier identifier)
    {
        this.keyword = keyword;
        this.identifier = identifier;
    }

    /// <summary>The DD item whose collection was read.</summary>
    public DdItemReferenceIdentifier GetMonikerData()
    {
        return identifier;
    }

    /// <summary>The keyword of the collection.</summary>
    public AttributeKeyword GetQualifier()
    {
        return keyword;
    }

    public bool Matches(ItemKey other)
    {
        return other is AttributeRequest key && key.keyword == keyword && key.identifier.Equals(identifier);
    }

    public override bool Equals(object obj)
    {
        return obj is ItemKey key && Matches(key);
    }

    public override int GetHashCode()
    {
        return keyword.GetHashCode();
    }
}
