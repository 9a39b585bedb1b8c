/// <summary>
/// Marks a dependency on an item's value attribute. It holds no data, so under ==, Equals, IsSameAs
/// and IsEquivalentTo any two non-null instances are equal, while null or an instance of another
/// type never matches. GetHashCode returns 0 for every instance, agreeing with that equality, and
/// ToString returns ValueAttribute.
/// </summary>
public class ValueAttributeDependency : ReferenceValue
{
    public static bool operator ==(ValueAttributeDependency left, ValueAttributeDependency right)
    {
        if ((((object)left) == null) && (((object)right) == null))
        {
            return true;
        }

        if ((((object)left) == null) || (((object)right) == null))
        {
            return false;
        }

        return true;
    }

    public override bool IsEquivalentTo(ReferenceValue other)
    {
        if (((object)other) == null)
        {
            return false;
        }

        return IsSameAs(other as ValueAttributeDependency);
    }

    public override int GetHashCode()
    {
        return 0;
    }

    public bool IsSameAs(ValueAttributeDependency other)
    {
        return this == other;
    }

    public override bool Equals(object other)
    {
        return IsSameAs(other as ValueAttributeDependency);
    }

    public static bool operator !=(ValueAttributeDependency left, ValueAttributeDependency right)
    {
        return !(left == right);
    }

    public override string ToString()
    {
        return "ValueAttribute";
    }
}
