/*
 * Host options passed optionally to Bootstrap: a subtitle, plus lists of menus and view data
 * sources to disable.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	using System.Collections.Generic;
	using Velledex.Utilities.Common;

	public interface IDeviceScreenHostOptions
	{
		string SubTitle { get; }

		List<DeviceMenu> DisabledMenuNavigationItems();

		List<ViewDataSource> DisabledTimeConfigurations();
	}
}
