using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DisplayArea
{
    /// <summary>
    /// Display area of the bulk-edit menu: the classic display area under the bulk-edit menu's own type.
    /// </summary>
    public class BulkEditDisplayAreaViewModel : ClassicDisplayAreaViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditDisplayAreaViewModel"/> class.
        /// </summary>
        public BulkEditDisplayAreaViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler, IUidScreenContentViewModel defaultContentView, IDisplayAreaCallback callback, IDeviceMessenger messenger, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler,
            IRendererBootstrapper rendererBootstrapper, IRendererBehavior rendererBehavior)
            : base(logger, errorHandler, defaultContentView, callback, messenger, saveCancelServices, nodeModelHandler, rendererBootstrapper, rendererBehavior)
        {
        }
    }
}
