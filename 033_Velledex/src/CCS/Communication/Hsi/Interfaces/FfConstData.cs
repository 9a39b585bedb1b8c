/*
 * Names two FF configuration keys; each constant equals its own name.
 */
namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	public static class FfConstData
	{
		public const string PdTag = nameof(PdTag);
		public const string NodeAddress = nameof(NodeAddress);
	}
}
