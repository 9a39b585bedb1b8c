using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

/// <summary>
/// An attribute of a DD item that was read while a UID was built (whether the read succeeded or not), so a
/// subscription can follow changes of that attribute.
/// </summary>
public class AttributeFailure : ItemKey
{
    private readonly AttributeNameEnum attribute;
    private readonly DdItemReferenceIdentifier identifier;

    public AttributeFailure(AttributeNameEnum attribute, DdItemReferenceIdentifier identifier)
    {
        this.attribute = attribute;
        this.identifier = identifier;
    }

    /// <summary>The DD item whose attribute was read.</summary>
    public DdItemReferenceIdentifier GetMonikerData()
    {
        return identifier;
    }

    /// <summary>The attribute that was read.</summary>
    public AttributeNameEnum GetQualifier()
    {
        return attribute;
    }

    public bool Matches(ItemKey other)
    {
        return other is AttributeFailure key && key.attribute == attribute && key.identifier.Equals(identifier);
    }

    public override bool Equals(object obj)
    {
        return obj is ItemKey key && Matches(key);
    }

    public override int GetHashCode()
    {
        return attribute.GetHashCode();
    }
}
