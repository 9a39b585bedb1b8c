using System.Windows;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.HostServices;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.HostServices
{
    /// <summary>
    /// Host service implementation for Actions.
    /// </summary>
    public class ActionHostServices : HostServices
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionHostServices"/> class.
        /// </summary>
        /// <param name="logger">An <see cref="ILogger" />.</param>
        /// <param name="errorHandler">An <see cref="IDeviceScreenErrorHandler"/></param>
        /// <param name="messenger">An <see cref="IDeviceMessenger"/></param>
        /// <param name="rendererBootstrapper">An <see cref="IRendererBootstrapper" />.</param>
        /// <param name="rendererBehavior">An <see cref="IRendererBehavior" />.</param>
        /// <param name="parentContent">An <see cref="IContent" />.</param>
        /// <param name="callback">An <see cref="IHostServicesCallback" />.</param>
        public ActionHostServices(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, IRendererBootstrapper rendererBootstrapper, IRendererBehavior rendererBehavior, IContent parentContent, IHostServicesCallback callback) :
            base(logger, errorHandler, messenger, rendererBootstrapper, rendererBehavior, parentContent, callback)
        {
        }
    }
}
