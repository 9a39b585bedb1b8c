/*
 * Represents a dependency identified by a moniker string, with value equality based only on that
 * string. The == operator does the comparison, and IsSameMoniker, Equals and IsEquivalentTo all
 * route through it. GetHashCode hashes the same string, so equal instances hash alike.
 */
using System;

public class MonikerDependency : ReferenceValue
{
    private string monikerString;
    public MonikerDependency(string moniker)
    {
        this.Moniker = moniker;
    }

    /// <summary>
    /// Two nulls are equal and one null is not; otherwise string.Equals compares the monikers
    /// ordinally, so two null monikers also count as equal.
    /// </summary>
    public static bool operator ==(MonikerDependency left, MonikerDependency right)
    {
        if ((((object)left) == null) && (((object)right) == null))
        {
            return true;
        }

        if ((((object)left) == null) || (((object)right) == null))
        {
            return false;
        }

        return string.Equals(left.Moniker, right.Moniker);
    }

    public override bool IsEquivalentTo(ReferenceValue other)
    {
        if (((object)other) == null)
        {
            return false;
        }

        return this.IsSameMoniker(other as MonikerDependency);
    }

    public override int GetHashCode()
    {
        if (Moniker == null)
        {
            return 0;
        }

        return Moniker.GetHashCode();
    }

    public bool IsSameMoniker(MonikerDependency other)
    {
        return this == other;
    }

    public override bool Equals(object other)
    {
        return this.IsSameMoniker(other as MonikerDependency);
    }

    public static bool operator !=(MonikerDependency left, MonikerDependency right)
    {
        return !(left == right);
    }

    public override string ToString()
    {
        return string.Format("TranslateMoniker[{0}]", Moniker);
    }
    /// <summary>
    /// Moniker is settable, so assigning it changes both equality and the hash code of an existing
    /// instance.
    /// </summary>
    public string Moniker
    {
        get => monikerString;
        set => monikerString = value;
    }
}
