/*
 * Carries a renderer bootstrapper together with sub-window content, both read-only.
 */
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IUidActionMessage
    {
        IRendererBootstrapper RendererBootstrapper { get; }

        IContent SubWindowContent { get; }
    }
}
