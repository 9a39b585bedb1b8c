namespace Velledex.DeviceScreens.Interfaces
{
	using System.Collections.Generic;
	using System.Windows.Input;

	/// <summary>
	/// The action menu item interface.
	/// </summary>
	public interface IMenuActionItem : IMenuItem
	{
		/// <summary>
		/// Gets the name of the menu item.
		/// </summary>
		/// <returns>The <see cref="string"/>.</returns>
		string GetName();

		/// <summary>
		/// Gets the command for the menu item.
		/// </summary>
		/// <returns>The <see cref="ICommand"/>.</returns>
		ICommand GetCommand();

		/// <summary>
		/// The sub menu.
		/// </summary>
		/// <returns>The <see cref="List{T}"/>.</returns>
		List<IMenuItem> SubMenu();
	}
}
