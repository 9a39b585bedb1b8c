/*
 * A top-level menu item tied to one block and one functional group. It adds a UID layout, a layout
 * style, a menu source type and renderer behavior. IBlockTopLevelMenuItem collects these items.
 */
namespace Velledex.DeviceScreens.Interfaces
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    public interface IBlockMenuItem : ITopLevelMenuItem
    {
        IUidLayout UidLayout { get; }

        LayoutStyle MenuLayout { get; }

        MenuSourceType MenuSourceType { get; }

        IBlockItem BlockItem { get; }

        ITopLevelFunctionalGroup TopLevelFunctionalGroup { get; }

        IRendererBehavior RendererBehavior { get; }
    }
}
