/*
 * Groups block menu items under one top-level menu item, which exposes its own renderer behavior.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	using System.Collections.Generic;

	using Velledex.CCS.Client.Interfaces;
	using Velledex.DeviceUI.UidRenderer.Interfaces;

	public interface IBlockTopLevelMenuItem : ITopLevelMenuItem
	{
		List<IBlockMenuItem> Items { get; }

		IRendererBehavior RendererBehavior { get; }
	}
}
