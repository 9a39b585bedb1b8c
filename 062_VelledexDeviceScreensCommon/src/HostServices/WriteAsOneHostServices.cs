/*
 * Subclasses HostServices without adding behavior. The constructor passes the logger, error
 * handler, messenger, renderer bootstrapper, renderer behavior, parent content and callback
 * straight to the base in the same order. WriteAsOne-style renderers thus get a distinct type
 * while all the work stays in HostServices.
 */
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.HostServices
{
    /// <summary>
    /// A specialized version of HostServices for use with WriteAsOne style renderers.
    /// </summary>
    public class WriteAsOneHostServices : HostServices
    {
        public WriteAsOneHostServices(ILogger logger,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            IRendererBootstrapper rendererBootstrapper,
            IRendererBehavior rendererBehavior,
            IContent parentContent,
            IHostServicesCallback callback)
            : base(logger,
                 errorHandler,
                 messenger,
                 rendererBootstrapper,
                 rendererBehavior,
                 parentContent,
                 callback)
        {
        }
    }
}
