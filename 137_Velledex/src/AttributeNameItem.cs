using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System;

/// <summary>
/// A node instance specifying dependency for an attribute.
/// </summary>
public class AttributeNameItem : ReferenceValue
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AttributeNameItem"/> class.
    /// </summary>
    public AttributeNameItem()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AttributeNameItem"/> class.
    /// </summary>
    /// <param name="attributeNameEnum"> The attribute name enumerablation. </param>
    public AttributeNameItem(AttributeNameEnum attributeNameEnum)
    {
        // The parameterless constructor leaves AttributeName at the enum's default value.
        this.AttributeName = attributeNameEnum;
    }

    /// <summary>
    /// Gets the attribute name enum.
    /// </summary>
    /// <returns> The value. </returns>
    public AttributeNameEnum AttributeName { get; private set; }

    /// <summary>
    /// Equality comparison.
    /// </summary>
    /// <param name="item1"> The first object to compare. </param>
    /// <param name="item2"> The second object to compare. </param>
    /// <returns> True, if the objects are equal.  Otherwise, false. </returns>
    public static bool AreEqual(AttributeNameItem item1, AttributeNameItem item2)
    {
        // This also covers both arguments being null, which count as equal.
        if (ReferenceEquals(item1, item2))
        {
            return true;
        }

        // If one is null, but not both, return false.
        if ((item1 == null) || (item2 == null))
        {
            return false;
        }

        // Now we know neither are null.  Implement the value equality here
        return item1.AttributeName == item2.AttributeName;
    }

    /// <summary>
    /// Determines whether an object is equal to this instance.
    /// </summary>
    /// <param name="obj"> The object to compare with the current instance. </param>
    /// <returns> true if the specified object is equal to this instance; otherwise, false. </returns>
    public override bool IsEquivalentTo(ReferenceValue obj)
    {
        // Any relation that is not an AttributeNameItem gives null here and so never matches.
        var item = obj as AttributeNameItem;
        // AreEqual with null is a null check.
        if (AreEqual(item, null))
        {
            return false;
        }

        // Matching compares only AttributeName, so two items for the same attribute are the same
        // entry.
        return this.IsEqualTo(item);
    }

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    /// <returns> A hash code for the current object. </returns>
    public override int GetHashCode()
    {
        // The hash uses only AttributeName, in step with Equals, so equal items hash alike.
        return this.AttributeName.GetHashCode();
    }

    /// <summary>
    /// Determines whether an object is equal to this instance.
    /// </summary>
    /// <param name="other"> The object to compare with the current instance. </param>
    /// <returns> true if the specified object is equal to this instance; otherwise, false. </returns>
    public bool IsEqualTo(AttributeNameItem other)
    {
        return AreEqual(this, other);
    }

    /// <summary>
    /// Determines whether an object is equal to this instance.
    /// </summary>
    /// <param name="other"> The object to compare with the current instance. </param>
    /// <returns> true if the specified object is equal to this instance; otherwise, false. </returns>
    public override bool Equals(object other)
    {
        // A non-AttributeNameItem becomes null and so compares as unequal.
        return this.IsEqualTo(other as AttributeNameItem);
    }

    /// <summary>
    /// Inequality comparison.
    /// </summary>
    /// <param name="item1"> The first object to compare. </param>
    /// <param name="item2"> The second object to compare. </param>
    /// <returns> True, if the instances are not equal.  Otherwise, false. </returns>
    public static bool AreNotEqual(AttributeNameItem item1, AttributeNameItem item2)
    {
        // Negation keeps this exactly consistent with AreEqual, including the null cases.
        return !AreEqual(item1, item2);
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns> A string that represents the current object. </returns>
    public override string ToString()
    {
        return $"Attribute[{this.AttributeName}]";
    }
}
