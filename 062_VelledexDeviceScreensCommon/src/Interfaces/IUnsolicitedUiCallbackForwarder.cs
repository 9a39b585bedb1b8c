using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Forwards a device's unsolicited UI requests to the screen; holds the renderer the requests
    /// are rendered with.
    /// </summary>
    public interface IUnsolicitedUiCallbackForwarder : Velledex.CCS.Client.Interfaces.IActionRequestCallback
    {
        /// <summary>Gets the renderer bootstrapper the requests are rendered with.</summary>
        IRendererBootstrapper RendererBootstrapper { get; }

        /// <summary>Gets or sets the renderer behavior.</summary>
        IRendererBehavior RendererBehavior { get; set; }
    }
}
