namespace Velledex.DeviceScreens.Interfaces
{
	using System.Collections.Generic;

	/// <summary>
	/// The menu interface.
	/// </summary>
	public interface IMenu
	{
		/// <summary>
		/// The items of the menu.
		/// </summary>
		/// <returns>The <see cref="List{T}"/>.</returns>
		List<IMenuItem> Items();
	}
}
