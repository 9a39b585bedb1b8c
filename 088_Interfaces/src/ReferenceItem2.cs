/*
 * A named item that carries a reference, which cannot be replaced after construction.
 */
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

public class ReferenceItem2:NamedItem
{
	public Reference Reference { get; private set; }

	public ReferenceItem2(string name, Reference reference)
		: base(name)
	{
		Reference = reference;
	}
}
