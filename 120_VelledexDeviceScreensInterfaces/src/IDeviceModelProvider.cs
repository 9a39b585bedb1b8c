/*
 * Supplies what a device screen needs from its data model: the selected page, screen type,
 * protocol, menus and renderer behavior. It also gives flags for the action button, the
 * high-latency warning and the e-signature display. GetMenuProvider builds a menu provider with
 * the caller's logger. OpenDeviceScreen takes both a primary and a secondary provider.
 */
namespace Velledex.DeviceScreens.Interfaces
{
    using System.Collections.Generic;

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;

    public interface IDeviceModelProvider
    {
        Page SelectedPage { get; set; }
        DeviceScreenType GetDeviceScreenType();
        Protocol GetProtocol();
        IMenuProvider GetMenuProvider(ILogger logger);
        bool ShouldShowActionButton();
        bool ShouldShowHighLatencyWarning();
        List<DeviceMenu> GetMenus();
        bool CanDisplayESignature();
        IRendererBehavior RendererBehavior { get; }
    }

}
