namespace Velledex.DeviceScreens.Interfaces
{
	using Velledex.CCS.Client.Interfaces;
	using Velledex.CCS.Common.Data;
	using Velledex.Utilities.Common;

	/// <summary>
	/// Adds display details and protocol to a node specifier.
	/// </summary>
	public interface INodeDetails : INodeSpecifier
	{
		string DeviceTag { get; }

		string DeviceType { get; }

		string DeviceRevision { get; }

		string Description { get; }
		 
		Protocol DeviceProtocol { get; }

		/// <summary>
		/// Gets the part number of the device type.
		/// </summary>
		string PartNumber { get; }
	}
}
