namespace Velledex.DeviceScreens.Interfaces
{
	using System.Collections.Generic;

	/// <summary>
	/// The device screen tool bar interface.
	/// </summary>
	public interface IDeviceScreenToolbar
	{
		/// <summary>
		/// Gets the toolbar items.
		/// </summary>
		/// <returns>The Toolbar Items.</returns>
		List<IDeviceScreenToolbarItem> GetItems();
	}
}
