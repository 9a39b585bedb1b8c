/*
 * Builds the top-level menu items from one view and one menu, one view and several menus, or
 * several views and menus. Each overload consults the device type info provider, and the model
 * provider supplies the menu provider.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	using System.Collections.Generic;

	using Velledex.CCS.Client.Interfaces;

	public interface IMenuProvider
	{
		Page SelectedPage { get; }

		List<ITopLevelMenuItem> BuildMenu(IView view, DeviceMenu menu, IDeviceTypeInfoProvider deviceTypeInfoProvider);
		List<ITopLevelMenuItem> BuildMenu(IView view, List<DeviceMenu> deviceMenus, IDeviceTypeInfoProvider deviceTypeInfoProvider);
        List<ITopLevelMenuItem> BuildMenu(List<IView> view, List<DeviceMenu> deviceMenus, IDeviceTypeInfoProvider deviceTypeInfoProvider);
	}
}
