using System.Collections.Generic;

/// <summary>
/// A value together with the collections of references associated with it
/// </summary>
public class ValueBinding
{
	/// <summary>
	/// Creates a new instance of a ValueBinding
	/// </summary>
	/// <param name="value">the bound value</param>
	/// <param name="collections">the collections associated with the value</param>
	public ValueBinding(object value, ItemCollections collections)
	{
		// Value is an untyped object and may hold a boxed value type or null. Readers must cast it
		// to the type they expect.
		Value = value;
		// The instance is kept as given, not copied, so later Add calls on it show through this
		// binding. A null argument leaves Collections null.
		Collections = collections;
	}



	/// <summary>
	/// The bound value
	/// </summary>
	public object Value { get; }


	/// <summary>
	/// The collections associated with the value
	/// </summary>
	public ItemCollections Collections { get; }
}



/// <summary>
/// Lists of attribute references, item bindings and connections
/// </summary>
public class ItemCollections
{
	/// <summary>
	/// Attributes identified by name
	/// </summary>
	public List<AttributeNameKey> AttributeNameReferences { get; } = new List<AttributeNameKey>();


	/// <summary>
	/// Attributes identified by keyword
	/// </summary>
	public List<AttributeKeywordKey> AttributeKeywordReferences { get; } = new List<AttributeKeywordKey>();


	/// <summary>
	/// Item bindings
	/// </summary>
	public List<ReferenceIdentifierPair> ItemBindings { get; } = new List<ReferenceIdentifierPair>();


	/// <summary>
	/// Connections
	/// </summary>
	public List<DdItemReference2> Connections { get; } = new List<DdItemReference2>();


	/// <summary>
	/// Adds an attribute identified by name
	/// </summary>
	/// <param name="state">the attribute to add</param>
	public void AddAttributeNameReference(AttributeNameKey state)
	{
		// This method and the other Add methods append without checking for duplicates or null.
		// The same key can appear twice, and IsEquivalentTo is not consulted.
		AttributeNameReferences.Add(state);
	}


	/// <summary>
	/// Adds an attribute identified by keyword
	/// </summary>
	/// <param name="state">the attribute to add</param>
	public void AddAttributeKeywordReference(AttributeKeywordKey state)
	{
		// Insertion order is preserved, and the list is also reachable directly through its
		// getter. Callers may therefore add or remove entries while bypassing these methods.
		AttributeKeywordReferences.Add(state);
	}


	/// <summary>
	/// Adds an item binding
	/// </summary>
	/// <param name="binding">the binding to add</param>
	public void AddItemBinding(ReferenceIdentifierPair binding)
	{
		ItemBindings.Add(binding);
	}


	/// <summary>
	/// Adds a connection
	/// </summary>
	/// <param name="connection">the connection to add</param>
	public void AddConnection(DdItemReference2 connection)
	{
		Connections.Add(connection);
	}
}
