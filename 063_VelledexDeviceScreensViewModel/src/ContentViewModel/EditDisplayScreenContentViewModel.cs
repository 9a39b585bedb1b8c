#region USING DIRECTIVES

using System;
using System.ComponentModel;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceScreens.Interfaces;

#endregion

namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    /// <summary>
    /// Represents the EDD device screen content view model.
    /// </summary>
    public class EditDisplayScreenContentViewModel : UidScreenContentViewModel
    {
        #region [ PROPERTIES ]

        /// <summary>
        /// Gets the edit display node.
        /// </summary>
        private readonly IUidEditDisplay eddNode;

        /// <summary>
        /// Gets the is read only.
        /// </summary>
        private readonly bool isReadOnly;

        // The behavior of the renderer
        private readonly IRendererBehavior behavior;
        #endregion

        #region [ CONSTRUCTOR ]
        /// <summary>
        /// Constructs the <see cref="EditDisplayScreenContentViewModel"/>
        /// </summary>
        /// <param name="editDisplayNodeNode">
        /// Specifies the edit display node
        /// </param>
        /// <param name="layoutFormat">
        /// Specifies the layout format
        /// </param>
        /// <param name="rendererBehavior">
        /// Specifies the renderer behavior
        /// </param>
        /// <param name="isReadOnly">
        /// A boolean that is true when the UID should be treated as read only
        /// </param>
        /// <param name="bootstrapper">
        /// Specifies the bootstrapper
        /// </param>
        /// <param name="logger">
        /// Specifies the logger
        /// </param>
        /// <param name="errorHandler">
        /// Specifies the current error handler
        /// </param>
        /// <param name="messenger">
        /// Specifies the current messenger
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
        public EditDisplayScreenContentViewModel(IUidEditDisplay editDisplayNodeNode, LayoutFormat layoutFormat, IRendererBehavior rendererBehavior, bool isReadOnly, IRendererBootstrapper bootstrapper, 
            ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, ISaveCancelServices onlinesaveCancelServices, ISaveCancelServices offlinesaveCancelServices, INodeModelHandler nodeModelHandler,
            bool isSubWindow, string subWindowLabel)
            : base(layoutFormat, bootstrapper, logger, errorHandler, messenger, onlinesaveCancelServices, offlinesaveCancelServices, nodeModelHandler, rendererBehavior, isSubWindow, subWindowLabel)
        {
            // The null check sits outside the try block, so a missing node surfaces as an
            // ArgumentNullException and is not routed through the error handler or rewrapped.
            if (editDisplayNodeNode == null)
            {
                throw new ArgumentNullException("editDisplayNodeNode");
            }

            try
            {
                // Both fields must be assigned before the work is queued, because the background
                // renderer creation reads them and may run as soon as it is queued.
                eddNode = editDisplayNodeNode;
                this.isReadOnly = isReadOnly;

                this.behavior = rendererBehavior;

                // View model initialization runs before the renderer work is queued, so whatever
                // it prepares is in place when CreateDeviceRenderer starts.
                InitializeViewModel();

                // Renderer creation runs as queued background work; the constructor returns before
                // the renderer exists, and the completion callback reports when it is ready.
                base.QueueWork(null, OnRendererCreationWork, OnRendererCreationCompleted);
            }
            catch (Exception ex)
            {
                // Any constructor failure is reported on screen first and then rethrown wrapped,
                // so the caller still sees the construction fail rather than getting a half-built
                // view model.
                string message = string.Format(DeviceScreenResource.ErrorOnConstructor, this.GetType().Name);
                this.ErrorHandler.HandleError(this.GetType().Name, this.GetType().Name, message, ex, ErrorDisposition.CanReThrow, null, ErrorDisplayType.ErrorBar);
                throw new Exception(this.ErrorHandler.ExceptionMessageReThrow, ex);
            }
        }
        #endregion

        #region [ PUBLIC METHODS ]
        /// <summary>
        /// Creates the device renderer and assigns the created instance of renderer to the <see cref="DeviceScreenContentViewModel.UidRendererViewModel"/>.
        /// </summary>
        protected override void CreateDeviceRenderer()
        {
            // This runs on the background worker, so failures are caught here and reported as
            // retryable on screen instead of escaping the work item.
            try
            {
                // With no bootstrapper nothing is created and no error is raised; the renderer
                // view model stays unset and the display type keeps its previous value.
                if (this.UidRendererBootstrapper != null)
                {
                    // This overload also passes the read-only flag, which the plain UID screen
                    // does not, so the renderer can lock editing for this edit display.
                    base.UidRendererViewModel = this.UidRendererBootstrapper.Bootstrap(this.eddNode, base.LayoutFormat, base.Logger, base.DeviceScreenUidHostServices, behavior, this.isReadOnly);
                    // The display type is set only after the renderer is bootstrapped, so it never
                    // reports EditDisplay for a renderer that failed to build.
                    base.UidRendererViewModel.InitializeAsync();
                    base.DisplayType = DisplayTypeEnum.EditDisplay;
                }
            }
            catch (Exception ex)
            {
                this.ErrorHandler.HandleError(this.GetType().Name, "CreateDeviceRenderer", DeviceScreenResource.ErrorOnRefreshRenderer, ex, ErrorDisposition.CanRetry, this, ErrorDisplayType.ErrorBar);
                // A failed build leaves the screen in the configuration error state until a retry
                // succeeds.
                this.UpdateDeviceStatus(DeviceScreenStatus.ConfigurationError);
            }
        }

        /// <summary>
        /// Gets associated EDD node.
        /// </summary>
        public override object GetNode()
        {
            return this.eddNode;
        }
        #endregion

        #region [ PRIVATE EVENT METHODS ]
        /// <summary>
        /// Initialize Async Work to do renderCreation job.
        /// </summary>
        /// <param name="e">
        /// work argument.
        /// </param>
        private void OnRendererCreationWork(DoWorkEventArgs e)
        {
            this.CreateDeviceRenderer();
        }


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
        #endregion
    }
}
