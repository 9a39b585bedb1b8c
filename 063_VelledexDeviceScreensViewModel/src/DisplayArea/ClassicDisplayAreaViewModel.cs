using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DisplayArea
{
    /// <summary>
    /// View Model class to handle Classic devices.
    /// </summary>
    public class ClassicDisplayAreaViewModel : SingleNodeDisplayAreaViewModel
    {        
        /// <summary>
        /// Disposed flag
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="errorHandler"></param>
        /// <param name="defaultContentView"></param>
        /// <param name="callback"></param>
        /// <param name="messenger"></param>
        /// <param name="saveCancelServices"></param>
        /// <param name="nodeModelHandler"></param>
        /// <param name="rendererBootstrapper"></param>
        /// <param name="rendererBehavior"></param>
        public ClassicDisplayAreaViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler, IUidScreenContentViewModel defaultContentView, IDisplayAreaCallback callback, IDeviceMessenger messenger, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler
            , IRendererBootstrapper rendererBootstrapper, IRendererBehavior rendererBehavior) : base(logger, errorHandler, defaultContentView, callback, messenger, saveCancelServices, nodeModelHandler, rendererBootstrapper, rendererBehavior)
        {
        }

        /// <summary>
        /// Overriden method
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Later calls return at once, so base disposal runs at most once for this instance.
            if (disposed)
            {
                return;
            }

            // The flag is set before base disposal runs, so a repeated call made during that
            // disposal also returns early.
            disposed = true;

            // The disposing argument is passed on unchanged, and the base class decides what to
            // release for it.
            base.Dispose(disposing);
        }
    }
}
