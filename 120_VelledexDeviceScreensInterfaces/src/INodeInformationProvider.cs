namespace Velledex.DeviceScreens.Interfaces
{
	using System.Collections.Generic;
	using Velledex.CCS.Common.Data;

	/// <summary>
	/// Provides the Node Information service.
	/// </summary>
	public interface INodeInformationProvider
	{
		/// <summary>
		/// Gets a list of related historic nodes by NodeId.
		/// </summary>
		/// <param name="nodeId">The NodeId of the active node.</param>
		/// <returns>A collection of historic nodes information.</returns>
		ICollection<IHistoricNodeInformation> GetRelatedHistoricList(SystemId nodeId);
	}
}
