/// <summary>
/// Base for values whose subclasses define equivalence. Equals needs matching runtime types, then
/// defers to IsEquivalentTo, and the constant hash keeps equal values on one hash. AreEquivalent
/// treats two nulls as equal and otherwise lets the non-null side decide.
/// </summary>
public abstract class ReferenceValue
{
	public abstract bool IsEquivalentTo(ReferenceValue other);

	public override bool Equals(object obj)
	{
		if(obj == null || GetType() != obj.GetType())
		{
			return false;
		}
		if (this == obj)
		{
			return true;
		}
		return IsEquivalentTo((ReferenceValue)obj);
	}

	public override int GetHashCode()
	{
		return 0;
	}

	public static bool AreEquivalent(ReferenceValue first, ReferenceValue second)
	{
		if (first != null)
		{
			return first.IsEquivalentTo(second);
		}
		if (second == null)
		{
			return true;
		}
		return second.IsEquivalentTo(null);
	}

	public static bool AreNotEquivalent(ReferenceValue first, ReferenceValue second)
	{
		return !AreEquivalent(first, second);
	}
}
