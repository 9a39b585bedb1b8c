namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.ViewModels;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using System;
    using System.Threading.Tasks;

    public class UidBaseScreenContentViewModel : UidScreenContentViewModel
    {
        /// <summary>
        /// Null when the status-only constructor is used; otherwise it is the node that GetNode
        /// returns and that the bootstrapper renders.
        /// </summary>
        protected readonly IUidBase UidBaseNode;

        /// <summary>
        /// Used when no renderer is to be made: it sets no node, forces IsSubWindow to false and
        /// only applies the given status.
        /// </summary>
        public UidBaseScreenContentViewModel(IRendererBehavior rendererBehavior, ILogger logger, IDeviceScreenErrorHandler errorHandler, DeviceScreenStatus status)
           : base(rendererBehavior, logger, errorHandler)
        {
            try
            {
                IsSubWindow = false;

                //Unable to create device configuration UID renderer, update current device status.
                this.UpdateDeviceStatus(status);
            }
            catch (Exception e)
            {
                // Constructor failures use Terminate with no screen to return to, then rethrow
                // wrapped, so the caller never receives a half-built object.
                string errorMessage = string.Format(Common.LanguageResource.DeviceScreenResource.ErrorOnConstructor, this.GetType().Name);
                ErrorHandler.HandleError(this.GetType().Name, this.GetType().Name, errorMessage, e, ErrorDisposition.Terminate, null, ErrorDisplayType.Popup);
                throw new Exception(ErrorHandler.ExceptionMessageReThrow, e);
            }
        }

        public UidBaseScreenContentViewModel(IUidBase uidBaseNode, LayoutFormat layoutFormat, IRendererBootstrapper bootstrapper, ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior, bool isSubWindow, string subWindowLabel)
           : base(layoutFormat, bootstrapper, logger, errorHandler, messenger, saveCancelServices, nodeModelHandler, rendererBehavior, isSubWindow, subWindowLabel)
        {
            // The null check sits outside the try, so a missing node throws ArgumentNullException
            // directly instead of going through the error handler.
            if (uidBaseNode == null)
            {
                throw new ArgumentNullException("uidBaseNode");
            }

            try
            {
                this.UidBaseNode = uidBaseNode;
                this.InitializeViewModel();

                //Run a background service to check the bootstrapping and child item status
                Task.Factory.StartNew(() =>
                                {
                                    // The completion step runs on the same task right after
                                    // renderer creation, so it sees the status that
                                    // CreateDeviceRenderer left, including RendererFailed.
                                    this.CreateDeviceRenderer();
                                    this.OnCreateDeviceRendererCompleted();
                                })
                                .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                string errorMessage = string.Format(Common.LanguageResource.DeviceScreenResource.ErrorOnConstructor, this.GetType().Name);
                ErrorHandler.HandleError(this.GetType().Name, this.GetType().Name, errorMessage, e, ErrorDisposition.Terminate, null, ErrorDisplayType.Popup);
                throw new Exception(ErrorHandler.ExceptionMessageReThrow, e);
            }
        }

        /// <summary>
        /// Same as the constructor above, but it hands separate online and offline save-cancel
        /// services to the base.
        /// </summary>
        public UidBaseScreenContentViewModel(IUidBase uidBaseNode, LayoutFormat layoutFormat, IRendererBootstrapper bootstrapper, ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, ISaveCancelServices onlinesaveCancelServices, ISaveCancelServices offlinesaveCancelServices, INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior, bool isSubWindow, string subWindowLabel)
           : base(layoutFormat, bootstrapper, logger, errorHandler, messenger, onlinesaveCancelServices, offlinesaveCancelServices, nodeModelHandler, rendererBehavior, isSubWindow, subWindowLabel)
        {
            if (uidBaseNode == null)
            {
                throw new ArgumentNullException("uidBaseNode");
            }

            try
            {
                this.UidBaseNode = uidBaseNode;
                this.InitializeViewModel();

                //Run a background service to check the bootstrapping and child item status
                Task.Factory.StartNew(() =>
                                {
                                    this.CreateDeviceRenderer();
                                    this.OnCreateDeviceRendererCompleted();
                                })
                                .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                string errorMessage = string.Format(Common.LanguageResource.DeviceScreenResource.ErrorOnConstructor, this.GetType().Name);
                ErrorHandler.HandleError(this.GetType().Name, this.GetType().Name, errorMessage, e, ErrorDisposition.Terminate, null, ErrorDisplayType.Popup);
                throw new Exception(ErrorHandler.ExceptionMessageReThrow, e);
            }
        }

        protected override void CreateDeviceRenderer()
        {
            try
            {
                // Set first so that, when there is no bootstrapper, the screen stays marked
                // UidRendererNotCreated and DisplayType is left unchanged.
                this.UpdateDeviceStatus(DeviceScreenStatus.UidRendererNotCreated);

                //Create IUidRenderer.
                if (this.UidRendererBootstrapper != null)
                {
                    this.UidRendererViewModel = this.UidRendererBootstrapper.Bootstrap(UidBaseNode, LayoutFormat, Logger, DeviceScreenUidHostServices,RendererBehavior);

                    //Start bootstrap UID renderer using the Task Factory.
                    Task.Factory.StartNew(() => { this.UidRendererViewModel.InitializeAsync(); })
                                    .ConfigureAwait(false);

                    // Set as soon as Bootstrap returns, so the display switches to Configure while
                    // initialization may still be running on the other task.
                    this.DisplayType = DisplayTypeEnum.Configure;
                }
            }
            catch (Exception e)
            {
                // A sub window passes itself and returns to the device screen; a main window
                // terminates and passes no screen.
                ErrorHandler.HandleError(this.GetType().Name, "CreateDeviceRenderer", Common.LanguageResource.DeviceScreenResource.ErrorOnRefreshRenderer
                                                                , e, IsSubWindow ? ErrorDisposition.ReturnToDeviceScreen : ErrorDisposition.Terminate,
                                                                    IsSubWindow ? this : null, ErrorDisplayType.Popup);
                this.UpdateDeviceStatus(DeviceScreenStatus.RendererFailed);
            }
        }

        protected override void OnCreateDeviceRendererCompleted()
        {
            // Sub windows use the base completion logic unchanged and skip the status check below.
            if (IsSubWindow)
            {
                base.OnCreateDeviceRendererCompleted();
                return;
            }

            // After a failure the busy state is kept. Otherwise it is cleared, even when the
            // status is still UidRendererNotCreated because no bootstrapper was available.
            if (this.Status != DeviceScreenStatus.RendererFailed)
            {
                base.CancelBusyStatus();
            }
        }

        public override object GetNode()
        {
            return this.UidBaseNode;
        }
    }
}
