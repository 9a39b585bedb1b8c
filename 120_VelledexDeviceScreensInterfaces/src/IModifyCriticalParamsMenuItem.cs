/*
 * Menu item offering only a name and a command, with no submenu.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	using System.Windows.Input;
	using Velledex.CCS.Client.Interfaces;

	public interface IModifyCriticalParamsMenuItem : IMenuItem
	{
		string GetName();

		ICommand GetCommand();
    }
}
