using Velledex.CCS.Configuration.Interfaces.Specifiers;

/// <summary>
/// Dependency relation identified by an attribute keyword.
/// </summary>
public class AttributeKey : ReferenceValue
{
    /// <summary>The keyword</summary>
    public AttributeKeyword Keyword { get; set; }

    /// <summary>Type constructor.</summary>
    public AttributeKey()
    { }

    /// <summary>Constructor.</summary>
    /// <param name="keyword">The keyword identifying the attribute.</param>
    public AttributeKey(AttributeKeyword keyword)
    {
        // Keyword is the only state compared by equality and hashing, so changing it while the key
        // sits in a dictionary makes the key unfindable.
        Keyword = keyword;
    }

    /// <summary>Comparison function.</summary>
    /// <param name="key1">Left op.</param>
    /// <param name="key2">Right op.</param>
    /// <returns>true if equal, false otherwise.</returns>
    public static bool AreEqual(AttributeKey key1, AttributeKey key2)
    {
        // This also covers both arguments being null, which counts as equal.
        if (ReferenceEquals(key2, key1))
            return true;
        if ((key1 == null) || (key2 == null))
            return false;
        return key1.Keyword == key2.Keyword;
    }

    /// <summary>Comparison function.</summary>
    /// <param name="key1">Left op.</param>
    /// <param name="key2">Right op.</param>
    /// <returns>true if not equal, false otherwise.</returns>
    public static bool AreNotEqual(AttributeKey key1, AttributeKey key2)
    {
        return !AreEqual(key1, key2);
    }

    /// <summary>Checks whether the relation refers to the same attribute.</summary>
    /// <param name="relation">The relation to compare with.</param>
    /// <returns>true if the relation is an equal attribute key, false otherwise.</returns>
    public override bool IsEquivalentTo(ReferenceValue relation)
    {
        AttributeKey other = relation as AttributeKey;
        // A relation of any other type, or null, becomes null through the cast and so never
        // matches.
        if (AreEqual(other, null))
            return false;
        return IsSameAs(other);
    }

    /// <summary>Compares to other key.</summary>
    /// <param name="other">Key reference.</param>
    /// <returns>true if equal, false otherwise.</returns>
    public bool IsSameAs(AttributeKey other)
    {
        return AreEqual(this, other);
    }

    /// <summary>Compares to other object.</summary>
    /// <param name="obj">Object reference.</param>
    /// <returns>true if equal, false otherwise.</returns>
    public override bool Equals(object obj)
    {
        return IsSameAs(obj as AttributeKey);
    }

    /// <summary>Stringizer.</summary>
    public override string ToString()
    {
        // An example label is "Collection[X]" for keyword X.
        return string.Format("Collection[{0}]", Keyword);
    }

    /// <summary>Hashing function override.</summary>
    public override int GetHashCode()
    {
        // Keeps the hash consistent with AreEqual, which compares only Keyword.
        return Keyword.GetHashCode();
    }
}
