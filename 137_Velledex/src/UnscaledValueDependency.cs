/// <summary>
/// Marks a dependency on an item's unscaled value. The type carries no data, so any two non-null
/// instances are equal under ==, Equals, IsSameAs and IsEquivalentTo; only null or a value of
/// another type differs. GetHashCode always returns 0, which keeps hashing consistent with that
/// equality, and ToString yields the fixed text UnscaledValue.
/// </summary>
public class UnscaledValueDependency : ReferenceValue
{
    public static bool operator ==(UnscaledValueDependency left, UnscaledValueDependency right)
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

        return IsSameAs(other as UnscaledValueDependency);
    }

    public override int GetHashCode()
    {
        return 0;
    }

    public bool IsSameAs(UnscaledValueDependency other)
    {
        return this == other;
    }

    public override bool Equals(object other)
    {
        return IsSameAs(other as UnscaledValueDependency);
    }

    public static bool operator !=(UnscaledValueDependency left, UnscaledValueDependency right)
    {
        return !(left == right);
    }

    public override string ToString()
    {
        return "UnscaledValue";
    }
}
