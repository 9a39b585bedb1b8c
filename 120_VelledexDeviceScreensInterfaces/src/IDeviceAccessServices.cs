namespace Velledex.DeviceScreens.Interfaces
{
	using System.Collections.Generic;
	using Velledex.CCS.Common.Data;
	using Velledex.Utilities.Common;

	/// <summary>
	/// The device access services.
	/// </summary>
	public interface IDeviceAccessServices
	{
		/// <summary>
		/// Provides device write status permission.
		/// </summary>
		/// <param name="systemId">Node specifier for the Node Whose permission is determined by the method.</param>
		/// <param name="viewDataSource"> Whether node specifier is from Online, Offline, or Historic </param>
		/// <returns> Device permission result instance</returns>
		IDevicePermissionResult CanWriteOnDevice(SystemId systemId, ViewDataSource viewDataSource);

		/// <summary>
		/// Determines whether device can be read form Device.
		/// </summary>
		/// <param name="nodeSpecifier">Node specifier for the Node Whose permission is determined by the method.</param>
		/// <returns>Device permission result instance</returns>
		IDevicePermissionResult CanReadFromDevice(INodeSpecifier nodeSpecifier);

		/// <summary>
		/// Determines whether device can be read form Device.
		/// </summary>
		/// <param name="nodes">List of Node specifier for the Node Whose permission is determined by the method.</param>
		/// <returns>Device permission result instance</returns>
		List<IDevicePermissionResult> CanReadFromDevices(List<INodeSpecifier> nodes);
	}
}
