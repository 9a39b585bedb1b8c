namespace Velledex.DeviceScreens.Interfaces
{
	using Velledex.CCS.Client.Interfaces;
	using Velledex.CCS.Common.Data;
	using Velledex.Utilities.Common;

	/// <summary>
	/// Provides the information of a device node.
	/// </summary>
	public interface INodeInformation
	{
		/// <summary>
		/// Gets the view of the device node.
		/// </summary>
		IView View { get; }

		/// <summary>
		/// Gets the System Id of the device node.
		/// </summary>
		SystemId SystemId { get; }

		/// <summary>
		/// Gets the Label of the device node.
		/// </summary>
		string Label { get; }

		/// <summary>
		/// Gets the ViewDataSource of the device node.
		/// </summary>
		ViewDataSource ViewDataSource { get; }
	}
}
