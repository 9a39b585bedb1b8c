using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DisplayArea
{
    /// <summary>
    /// Display area of the bulk-edit menu: the classic display area under the bulk-edit menu's own type, which shows the bulk
    /// edit of its bulk-edit node model handler's node.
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

        /// <summary>
        /// Shows the bulk edit of the node: a bulk-edit layout's parameters marked for transfer, another layout's other
        /// parameters (all the node's); a layout shown again keeps its bulk edit. A handler that makes no bulk edit shows
        /// the layout's node as the classic display area does.
        /// </summary>
        protected override async Task RefreshRendererAsync(IUidRendererLayout rendererLayout)
        {
            if (!(NodeModelHandler is IBulkEditNodeModelHandler handler))
            {
                await base.RefreshRendererAsync(rendererLayout).ConfigureAwait(false);
                return;
            }

            if (!UidRendererViewModelCollection.TryGetValue(rendererLayout.NavigationMenuGuid, out IUidScreenContentViewModel content))
            {
                string browsePath = handler.DeviceView.BrowsePath;
                content = rendererLayout is IBulkEditRendererLayout
                    ? new BulkEditForTransferUidScreenContentViewModel(handler, RendererBootstrapper, Messenger, Logger, ErrorHandler, SaveCancelServices, handler, RendererBehavior, false, browsePath)
                    : new BulkEditUidScreenContentViewModel(handler, RendererBootstrapper, Messenger, Logger, ErrorHandler, SaveCancelServices, handler, RendererBehavior, false, browsePath);
                UidRendererViewModelCollection[rendererLayout.NavigationMenuGuid] = content;
            }

            await AssignDeviceRenderer(content).ConfigureAwait(false);
        }
    }
}
