/*
 * Builds the context menu for a given view. Toolbar items return this provider.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	using Velledex.CCS.Client.Interfaces;

	public interface IContextMenuProvider
	{
		IMenu GetContextMenu(IView view);
	}
}
