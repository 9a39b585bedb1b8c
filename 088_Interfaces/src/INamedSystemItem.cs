/*
 * An item known by a name, together with a system id.
 */
using Velledex.CCS.Common.Data;

public interface INamedSystemItem
{
	string Name { get; }

	SystemId ItemSystemId { get; }
}
