#region class StandardRelation

/// <summary>
/// This class provides the standard relation, which results in a value.
/// </summary>
/// <seealso cref="ReferenceValue" />
public class StandardRelation : ReferenceValue
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="StandardRelation"/> class.
    /// </summary>
    public StandardRelation()
    {
    }

    #endregion

    #region Operators

    /// <summary>
    /// Determines whether two relations are equal.
    /// </summary>
    /// <param name="left">The left relation.</param>
    /// <param name="right">The right relation.</param>
    /// <returns><c>true</c> if both are the same instance or both are set; otherwise <c>false</c>.</returns>
    public static bool operator ==(StandardRelation left, StandardRelation right)
    {
        // Casts to object keep these comparisons from calling this operator again and recursing.
        if ((object)left == (object)right)
        {
            return true;
        }

        if ((object)left == null)
        {
            return false;
        }

        // Any two non-null StandardRelation instances are equal, because the type has no state to
        // compare.
        return (object)right != null;
    }

    /// <summary>
    /// Determines whether two relations are not equal.
    /// </summary>
    /// <param name="left">The left relation.</param>
    /// <param name="right">The right relation.</param>
    /// <returns><c>true</c> if the relations are not equal; otherwise <c>false</c>.</returns>
    public static bool operator !=(StandardRelation left, StandardRelation right)
    {
        return !(left == right);
    }

    #endregion

    /// <summary>
    /// Determines whether the given relation matches this one.
    /// </summary>
    /// <param name="relation">The relation.</param>
    /// <returns><c>true</c> if the relation matches; otherwise <c>false</c>.</returns>
    public override bool IsEquivalentTo(ReferenceValue relation)
    {
        var standardRelation = relation as StandardRelation;

        // Relations of any other type, and null, never match.
        if (standardRelation == null)
        {
            return false;
        }

        return this.IsEqualTo(standardRelation);
    }

    /// <summary>
    /// Determines whether the given relation is equal to this one.
    /// </summary>
    /// <param name="other">The other relation.</param>
    /// <returns><c>true</c> if equal; otherwise <c>false</c>.</returns>
    public bool IsEqualTo(StandardRelation other)
    {
        return this == other;
    }

    #region Overrides of Object

    /// <summary>
    /// Determines whether the specified object is equal to this instance.
    /// </summary>
    /// <param name="other">The other object.</param>
    /// <returns><c>true</c> if equal; otherwise <c>false</c>.</returns>
    public override bool Equals(object other)
    {
        // Any object that is not a StandardRelation, null included, becomes null here and so
        // compares unequal.
        return this.IsEqualTo(other as StandardRelation);
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    /// <returns>
    /// A hash code for this instance.
    /// </returns>
    public override int GetHashCode()
    {
        // A constant hash fits Equals, where all instances are equal; hash sets and dictionaries
        // treat every StandardRelation as a single key.
        return 0;
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString() { return "Value"; }

    #endregion
}
#endregion
