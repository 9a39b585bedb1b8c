/*
 * Exposes whether a node's value may be read and whether it may be written.
 */
using Velledex.CCS.InformationModel.Framework.Common;

public interface IAccessFlags:INode
{
	bool CanRead { get; }

	bool CanWrite { get; }
}
