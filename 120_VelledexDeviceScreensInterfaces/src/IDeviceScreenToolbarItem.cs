namespace Velledex.DeviceScreens.Interfaces
{
	using System;
	using System.Drawing;
	using System.Windows.Input;

	/// <summary>
	/// The device screen toolbar item interface.
	/// </summary>
	public interface IDeviceScreenToolbarItem : IDisposable
	{
		/// <summary>
		/// This method is to get the context menu provider. 
		/// The device screen toolbar item can be a local or global action thats a subject to open sub menu or a context menu,
		/// eg : delta v settings can be a child menu of local action and global action can have a conext menu as well.
		/// The IContextMenuProvider is assumed to serve as the Provider for both the cases mentioned above.
		/// </summary>
		/// <returns>The IContextMenuProvider</returns>
		IContextMenuProvider GetContextMenuProvider();

		/// <summary>
		/// Gets or sets the Name of the device screen toolbar item. This is the label to be shown to the user.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Gets or sets the command assoicated with the toolbar item. It is assumed to be a valid command either default or a user based command.
		/// </summary>
		ICommand Command { get; set; }

		/// <summary>
		/// Gets or sets the icon to be depicted for the action.
		/// </summary>
		Bitmap Icon { get; set; }
	}
}
