using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

/// <summary>
/// Identifies an attribute by its name and the Device Dependent Item it belongs to.
/// </summary>
public class AttributeNameKey : IEquivalent
{
	/// <summary>
	/// Creates a new instance of an AttributeNameKey
	/// </summary>
	/// <param name="attributeName">The name of an attribute</param>
	/// <param name="identifier">The identifier of the Device Dependent Item</param>
	public AttributeNameKey(AttributeNameEnum attributeName, DdItemReferenceIdentifier identifier)
	{
		// Both values are fixed at construction by the private setters. That keeps IsEquivalentTo stable
		// for the whole life of the key.
		AttributeName = attributeName;
		Identifier = identifier;
	}



	/// <summary>
	/// The name of an attribute
	/// </summary>
	public AttributeNameEnum AttributeName { get; private set; }


	/// <summary>
	/// The identifier of the Device Dependent Item
	/// </summary>
	public DdItemReferenceIdentifier Identifier { get; private set; }


	/// <summary>
	/// Indicates whether the given item is an AttributeNameKey equal to this one (by value)
	/// </summary>
	/// <param name="obj">the item to compare with</param>
	/// <returns>true when name and identifier are equal</returns>
	public bool IsEquivalentTo(IEquivalent obj)
	{
		// A null argument, or one of another IEquivalent type, makes the cast yield null, so
		// the method returns false instead of throwing.
		var other = obj as AttributeNameKey;
		// The identifier comparison calls Equals on this instance's Identifier. If this key was
		// built with a null identifier, the call throws, even when the other key's identifier is
		// also null.
		return other != null && AttributeName == other.AttributeName && Identifier.Equals(other.Identifier);
	}
}
