using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

/// <summary>
/// Identifies an attribute by its keyword and the Device Dependent Item it belongs to.
/// </summary>
public class AttributeKeywordKey : IEquivalent
{
	/// <summary>
	/// Attribute keyword
	/// </summary>
	public AttributeKeyword AttributeKeyword { get; private set; }

	/// <summary>
	/// The identifier of the Device Dependent Item
	/// </summary>
	public DdItemReferenceIdentifier Identifier { get; private set; }


	/// <summary>
	/// Creates a new instance of an AttributeKeywordKey
	/// </summary>
	/// <param name="keyword">the attribute keyword</param>
	/// <param name="identifier">the identifier of the Device Dependent Item</param>
	public AttributeKeywordKey(AttributeKeyword keyword, DdItemReferenceIdentifier identifier)
	{
		// Both values are fixed at construction by the private setters. That keeps IsEquivalentTo stable
		// for the whole life of the key.
		this.AttributeKeyword = keyword;
		this.Identifier = identifier;
	}

	/// <summary>
	/// Indicates that the given item is an AttributeKeywordKey equal to this one (by value)
	/// </summary>
	/// <param name="obj">the item to compare with</param>
	/// <returns>true when keyword and identifier are equal</returns>
	public bool IsEquivalentTo(IEquivalent obj)
	{
		// A null argument, or a key of another type such as AttributeNameKey, makes the cast yield
		// null, so the method returns false. Keys by name and keys by keyword therefore never
		// compare as equal.
		var other = obj as AttributeKeywordKey;
		// The keyword is compared with ==, which is reference equality unless AttributeKeyword
		// overloads the operator. Equals is called on this instance's Identifier, so a null
		// identifier here throws.
		return other != null && AttributeKeyword == other.AttributeKeyword && Identifier.Equals(other.Identifier);
	}
}
