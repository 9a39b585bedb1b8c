/*
 * A top-level menu item for a device-level functional group. It has a layout, a menu source type,
 * a parameter list provider and renderer behavior, but no block or UID layout.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	using Velledex.CCS.Client.Interfaces;
	using Velledex.DeviceUI.UidRenderer.Interfaces;

	public interface IDeviceTopLevelMenuItem : ITopLevelMenuItem
	{
		ITopLevelFunctionalGroup TopLevelFunctionalGroup { get; }

		LayoutStyle Layout { get; }

		MenuSourceType MenuSourceType { get; }

		IParameterModelListProvider ParameterListProvider { get; }

		IRendererBehavior RendererBehavior { get; }

	}
}
