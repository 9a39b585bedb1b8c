#region USING DIRECTIVES

using System;
using System.ComponentModel;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

#endregion

namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    /// <summary>
    /// Represents the <see cref="UidNodeScreenContentViewModel"/>.
    /// </summary>
    public class UidNodeScreenContentViewModel : UidScreenContentViewModel
    {
        /// <summary>
        /// Readonly variable to store instance of UidNode.
        /// </summary>
        private readonly IUid uidNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="UidNodeScreenContentViewModel"/> class.
        /// </summary>
        /// <param name="uidNode">
        /// Uid Node
        /// </param>
        /// <param name="layoutFormat">
        /// Layout format of screen
        /// </param>
        /// <param name="bootstrapper">
        /// Renderer boot strapper.
        /// </param>
        /// <param name="logger">
        /// The logger interface.
        /// </param>
        /// <param name="errorHandler">
        /// The current error handler.
        /// </param>
        /// <param name="messenger">
        /// The current Messenger.
        /// </param>
        /// <param name="onlinesaveCancelServices"> 
        /// online interface which provides save cancel related functionality
        /// </param>
        /// <param name="offlinesaveCancelServices"> 
        /// offline interface which provides save cancel related functionality
        /// </param>
        /// <param name="nodeModelHandler">
        /// A NodeModelHandler that execute device dependent services.
        /// </param>
        /// <param name="rendererBehavior">
        /// Specifies the renderer behavior
        /// </param>
        /// <param name="isSubWindow">
        /// Specify whether it is launched as subwindow
        /// </param>
        /// <param name="subWindowLabel">
        /// Specify  sub window label
        /// </param>
        public UidNodeScreenContentViewModel(IUid uidNode, LayoutFormat layoutFormat, IRendererBootstrapper bootstrapper,
            ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, ISaveCancelServices onlinesaveCancelServices,
            ISaveCancelServices offlinesaveCancelServices, INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior, bool isSubWindow, string subWindowLabel)
            : base(layoutFormat, bootstrapper, logger, errorHandler, messenger, onlinesaveCancelServices, offlinesaveCancelServices, nodeModelHandler, rendererBehavior, isSubWindow, subWindowLabel)
        {
            // The null check sits outside the try block, so a missing node throws
            // ArgumentNullException directly and bypasses the on-screen error reporting below.
            if (uidNode == null)
            {
                throw new ArgumentNullException("uidNode");
            }

            try
            {
                this.uidNode = uidNode;
                // The sub-window flag is set here as well as being passed to the base constructor,
                // and it must be in place before initialization and the queued renderer work read
                // it.
                base.IsLaunchedAsSubWindow = isSubWindow;
                this.InitializeViewModel();
                // The renderer is built asynchronously; the node field must already be assigned
                // because the queued work reads it.
                base.QueueWork(null, OnRendererCreationWork, OnRendererCreationCompleted);
            }
            catch (Exception ex)
            {
                string message = string.Format(DeviceScreenResource.ErrorOnConstructor, this.GetType().Name);
                // The error is shown on screen and then rethrown wrapped, so construction still
                // fails for the caller.
                this.ErrorHandler.HandleError(this.GetType().Name, this.GetType().Name, message, ex, ErrorDisposition.CanReThrow, null, ErrorDisplayType.ErrorBar);
                throw new Exception(this.ErrorHandler.ExceptionMessageReThrow, ex);
            }
        }

        /// <summary>
        /// Creates the device renderer and assigns the created instance of renderer to the <see cref="DeviceScreenContentViewModel.UidRendererViewModel"/>.
        /// </summary>
        protected override void CreateDeviceRenderer()
        {
            try
            {
                // Without a bootstrapper this silently does nothing and the renderer view model
                // stays unset.
                if (base.UidRendererBootstrapper != null)
                {
                    // Unlike the edit display screen, no read-only flag is passed, so read-only
                    // handling is left to the bootstrapper and the behavior object.
                    base.UidRendererViewModel = base.UidRendererBootstrapper.Bootstrap(this.uidNode, base.LayoutFormat, base.Logger, base.DeviceScreenUidHostServices, RendererBehavior);
                    base.UidRendererViewModel.InitializeAsync();
                    base.DisplayType = DisplayTypeEnum.CommonUidScreen;
                }
            }
            catch (Exception ex)
            {
                // Failures on the worker are reported as retryable with this view model as
                // context, and the status is switched to configuration error.
                this.ErrorHandler.HandleError(this.GetType().Name, "CreateDeviceRenderer", DeviceScreenResource.ErrorOnRefreshRenderer, ex, ErrorDisposition.CanRetry, this, ErrorDisplayType.ErrorBar);
                this.UpdateDeviceStatus(DeviceScreenStatus.ConfigurationError);
            }
        }

        #region [ PUBLIC METHODS ]

        /// <summary>
        /// Gets associated Uid node.
        /// </summary>
        public override object GetNode()
        {
            return this.uidNode;
        }
        #endregion

        #region [ PRIVATE EVENT METHODS ]

        /// <summary>
        /// Handles the completion of the renderer creation work.
        /// </summary>
        /// <param name="e">
        /// work completed argument.
        /// </param>
        private void OnRendererCreationCompleted(RunWorkerCompletedEventArgs e)
        {
            this.OnCreateDeviceRendererCompleted();
        }

        /// <summary>
        /// Does the renderCreation job.
        /// </summary>
        /// <param name="e">
        /// work argument.
        /// </param>
        private void OnRendererCreationWork(DoWorkEventArgs e)
        {
            this.CreateDeviceRenderer();
        }
        #endregion
    }
}
