/*
 * Empty IModelSpecifier implementation with no members; only its type distinguishes it.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
	public class ModelSpecifier : IModelSpecifier
	{
	}
}
