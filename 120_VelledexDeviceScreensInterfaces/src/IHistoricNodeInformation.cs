/*
 * Pairs a historic node's SystemId with its label. GetRelatedHistoricList returns these.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	using Velledex.CCS.Common.Data;

	public interface IHistoricNodeInformation
	{
		SystemId SystemId { get; }

		string HistoricLabel { get; }
	}
}
