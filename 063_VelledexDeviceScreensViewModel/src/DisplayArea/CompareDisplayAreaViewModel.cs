/*
 * Drives the compare display area, where parameter values of two devices are shown side by side
 * and copied between them. UpdateContentAsync sets the top-level menu name and then shows the
 * renderer cached under the layout's navigation menu guid, or builds a new compare content view
 * model, caches it under that guid and shows it. The copy methods act on the renderer currently
 * shown and raise a popup warning when a Foundation Fieldbus copy met factory-protected items.
 * Preprocess, refresh and revert run over every cached renderer before the base class does the
 * same. CloseAllRenderers closes cached renderers one at a time and then hands over to the base
 * close through Refresh.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.ViewModel.DisplayArea
{
    /// <summary>
    /// View Model for the compare display area
    /// </summary>
    public partial class CompareDisplayAreaViewModel : DisplayAreaViewModel
    {
        #region "Fields"

        /// <summary>
        /// Filled with an `as` cast of the node model handler, so it is null when that handler
        /// lacks the compare interface; every compare content view model built here gets this
        /// value.
        /// </summary>
        private ICompareNodeModelHandler compareNodeModelHandler;

        /// <summary>
        /// indicates if the device is a resource device
        /// </summary>
        private readonly bool isResourceDevice;

        /// <summary>
        /// Indicates if Device Connected to the tool is HART or Foundation Fieldbus
        /// </summary>
        private readonly Protocol deviceTypeProtocol;

        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Set once Dispose has run, so that later calls return at once and the base Dispose runs
        /// only one time.
        /// </summary>
        private bool hasBeenDisposed;

        private string message = string.Empty;

        #endregion

        #region "Constructor"

        /// <summary>
        /// Creates an instance of the view model
        /// </summary>
        /// <param name="isResourceDevice">Indicates if the device is a resource device</param>
        /// <param name="deviceProtocol">Device protocol to determine if the device is HART or FF</param>
        /// <param name="logger">Logger object</param>
        /// <param name="errorHandler">Error Handler object</param>
        /// <param name="defaultContentView">defaultContentView</param>
        /// <param name="callback">call back Interface</param>        
        /// <param name="messenger">Messenger object</param>
        /// <param name="saveCancelServices">Save and cancel service object</param>
        /// <param name="nodeModelHandler">reference to Node Model Handler Interface</param>
        /// <param name="compareRendererBehavior">reference to context renderer behavior interface</param>
        /// <param name="eventAggregator">reference to event aggregator</param>
        public CompareDisplayAreaViewModel(bool isResourceDevice, Protocol deviceProtocol, ILogger logger, IDeviceScreenErrorHandler errorHandler, IUidScreenContentViewModel defaultContentView, IDisplayAreaCallback callback,
            IDeviceMessenger messenger, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler,
            ICompareRendererBehavior compareRendererBehavior, IEventAggregator eventAggregator)
            : base(logger, errorHandler, defaultContentView, callback, messenger, saveCancelServices, nodeModelHandler, compareRendererBehavior)
        {
            // The `as` cast yields null rather than throwing when the handler is not a compare
            // handler.
            this.compareNodeModelHandler = nodeModelHandler as ICompareNodeModelHandler;
            this.isResourceDevice = isResourceDevice;
            this.deviceTypeProtocol = deviceProtocol;
            this.eventAggregator = eventAggregator;
        }
        #endregion

        #region "Public"

        /// <summary>
        /// UpdateContent at run time
        /// </summary>
        /// <param name="rendererLayout">object of type IRendererLayout</param>
        /// <returns>Task</returns>
        public async override Task UpdateContentAsync(IRendererLayout rendererLayout)
        {
            // This check sits outside the try block, so a null layout reaches the caller as an
            // exception and not as an error popup.
            if (rendererLayout == null)
            {
                throw new ArgumentNullException("rendererLayout");
            }

            try
            {
                // A layout that is not a compare layout throws InvalidCastException here; the
                // catch below reports it and shows the default screen in its reset state.
                ICompareRendererLayout compareRendererLayout = (ICompareRendererLayout)rendererLayout;

                string compareDisplayName = DeviceScreenResource.CompareLabel;
                DeviceMenu compareDeviceMenu = DeviceMenu.Compare;
                // The menu name is set before any renderer work, so the title changes even when
                // building the renderer later fails.
                this.Callback.UpdateTopLevelMenuName(compareDisplayName, compareDeviceMenu);

                Guid navigationMenuGuid = compareRendererLayout.NavigationMenuGuid;
                IUidScreenContentViewModel navigationViewModel;
                // Resource devices never reuse a cached renderer and are rebuilt on every update;
                // for example, a non-resource device whose guid G is already cached shows that
                // view model again, while a resource device with the same guid G gets a new one.
                if (!this.isResourceDevice && this.UidRendererViewModelCollection.TryGetValue(navigationMenuGuid, out navigationViewModel))
                {
                    await this.AssignDeviceRenderer(navigationViewModel).ConfigureAwait(false);
                }
                else
                {
                    // The default screen is shown with Default status while the new renderer is
                    // built, and InitializeRenderer then replaces it.
                    this.DefaultScreenView.UpdateDeviceStatus(DeviceScreenStatus.Default);
                    await this.AssignDeviceRenderer(this.DefaultScreenView);
                    await InitializeRenderer(compareRendererLayout);
                }
            }
            catch (Exception exception)
            {
                // After the error is logged and shown, the default screen is set to Reset and
                // shown, so the area does not keep a half-built renderer.
                this.ErrorHandler.HandleError(this.GetType().Name, "UpdateContent", DeviceScreenResource.ErrorOnRefreshRenderer, exception, ErrorDisposition.LogAndPopUp);
                this.DefaultScreenView.UpdateDeviceStatus(DeviceScreenStatus.Reset);

                await this.AssignDeviceRenderer(this.DefaultScreenView).ConfigureAwait(false);
            }
            return;
        }

        /// <summary>
        /// Creates the compare content view of the layout's node, keeps it under the layout's navigation menu guid and shows it.
        /// </summary>
        /// <param name="compareRendererLayout">The compare layout selected.</param>
        /// <returns>The task of the operation.</returns>
        private async Task InitializeRenderer(ICompareRendererLayout compareRendererLayout)
        {
            var contentViewModel = new ContentViewModel.CompareUidScreenContentViewModel(compareRendererLayout.GetUidNode(), compareRendererLayout.GetMenuPath(), this.isResourceDevice,
                this.deviceTypeProtocol, this.NodeModelHandler.RendererBootstrapper, this.compareNodeModelHandler, this.Logger, this.ErrorHandler, this.Messenger,
                this.SaveCancelServices, (ICompareRendererBehavior)this.RendererBehavior, false, null, this.eventAggregator);
            // The indexer overwrites any entry already kept under this guid, which is how resource
            // devices end up with their latest view model cached.
            this.UidRendererViewModelCollection[compareRendererLayout.NavigationMenuGuid] = contentViewModel;
            await this.AssignDeviceRenderer(contentViewModel).ConfigureAwait(false);
        }

        /// <summary>
        /// Copy all paramters from right to left
        /// </summary>
        /// <returns>Task</returns>
        public async Task CopyAllToLeftAsync()
        {
            try
            {
                // Copying works only on the renderer currently shown; if it is not a compare
                // renderer, the cast throws and the catch reports the failure.
                var compareUidRenderer = (ICompareUidRenderer)this.DeviceScreenUidRendererViewModel.UidRendererViewModel;
                await compareUidRenderer.CopyToLeftAsync();
                // The warning is checked after the copy has finished and only for Foundation
                // Fieldbus devices; HART copies never show it.
                if (this.deviceTypeProtocol == Protocol.Foundation_Fieldbus && compareUidRenderer.FactoryProtectedItemsFound)
                {
                    ShowWarningForFactoryProtectedVariable();
                }
            }
            catch (Exception exception)
            {
                // With no error handler set, the exception is swallowed and the user sees nothing.
                if (this.ErrorHandler != null)
                {
                    this.ErrorHandler.HandleError(this.GetType().Name, "CopyAllToLeft", "Failed To Copy All parameter values from the Right Device to the Left Device.", exception, ErrorDisposition.LogAndPopUp);
                }
            }
        }

        /// <summary>
        /// Copy all paramters from left to right
        /// </summary>
        /// <returns>Task</returns>
        public async Task CopyAllToRightAsync()
        {
            try
            {
                var compareUidRenderer = (ICompareUidRenderer)this.DeviceScreenUidRendererViewModel.UidRendererViewModel;
                await compareUidRenderer.CopyToRightAsync();
                if (this.deviceTypeProtocol == Protocol.Foundation_Fieldbus && compareUidRenderer.FactoryProtectedItemsFound)
                {
                    ShowWarningForFactoryProtectedVariable();
                }
            }
            catch (Exception exception)
            {
                if (this.ErrorHandler != null)
                {
                    this.ErrorHandler.HandleError(this.GetType().Name, "CopyAllToRight", "Failed To Copy All parameter values from the Left Device to the Right Device.", exception, ErrorDisposition.LogAndPopUp);
                }
            }
        }

        /// <summary>
        /// Preprocess all renderers
        /// </summary>
        public override void PreprocessUidRenderers()
        {
            // ToList takes a snapshot of the values, so a renderer that changes the collection
            // while it is being processed does not break the enumeration.
            foreach (var uidRenderer in UidRendererViewModelCollection.Values.ToList())
            {
                uidRenderer.PreProcess();
            }

            // The base class runs after the cached renderers, so its own work sees them already
            // preprocessed.
            base.PreprocessUidRenderers();
        }

        /// <summary>
        /// Refresh all renderers
        /// </summary>
        public override void RefreshUidRenderers()
        {
            foreach (var uidRenderer in UidRendererViewModelCollection.Values.ToList())
            {
                uidRenderer.Refresh();
            }

            base.RefreshUidRenderers();
        }

        /// <summary>
        /// Revert all renderers
        /// </summary>
        public override void RevertUidRenderers()
        {
            foreach (var uidRenderer in UidRendererViewModelCollection.Values.ToList())
            {
                uidRenderer.Revert();
            }

            base.RevertUidRenderers();
        }

        /// <summary>
        /// Closes the Renderer Views
        /// </summary>
        /// <returns>Refresh Task</returns>
        public async override Task CloseAllRenderers()
        {
            // With a null collection the loop is skipped, but Refresh below still runs.
            if (this.UidRendererViewModelCollection != null && this.UidRendererViewModelCollection.Values != null)
            {
                foreach (var renderer in this.UidRendererViewModelCollection.Values.ToList())
                {
                    // Only renderers whose CanClose returns false are sent through BeginClose and
                    // EndClose; the others are passed over here.
                    if (!renderer.CanClose())
                    {
                        // FromAsync turns the BeginClose and EndClose pair into a task, and each
                        // renderer is awaited in turn, so the renderers close one after another
                        // and never in parallel.
                        var status = await Task.Factory.FromAsync(renderer.BeginClose, renderer.EndClose, null);
                        if (!status.IsSuccessful)
                        {
                            // The message starts with the overall status, and each inner status is
                            // then added on its own line, for example a header line followed by
                            // two lines for two inner statuses.
                            string failureMessage = string.Format("BeginClose returned a Failed status. {0}{1}", Environment.NewLine, status);
                            status.InnerStatuses.ToList().ForEach(innerStatus => failureMessage = string.Format("{0}{1}{2}", failureMessage, Environment.NewLine, innerStatus));
                            // A failed close is reported but does not stop the loop, so the
                            // remaining renderers are still closed.
                            this.ErrorHandler.HandleError("CloseAllRenderers", "CloseAllRenderers", failureMessage, ErrorDisposition.LogAndPopUp);
                        }
                    }
                }
            }

            // Refresh calls the base CloseAllRenderers, so the base close runs last, after every
            // cached renderer has been handled here.
            await this.Refresh();
        }
        #endregion

        #region "Protected"

        /// <summary>
        /// Dispose of resourcess
        /// </summary>
        /// <param name="disposing">disposing</param>
        override protected void Dispose(bool disposing)
        {
            if (this.hasBeenDisposed)
            {
                return;
            }

            // The renderer reference is cleared only on an explicit Dispose call and not on a call
            // with disposing set to false.
            if (disposing)
            {
                this.DeviceScreenUidRendererViewModel = null;
            }

            // The flag is set before the base Dispose is called, so a repeat call that arrives
            // during the base Dispose returns early.
            this.hasBeenDisposed = true;
            base.Dispose(disposing);
        }
        #endregion

        #region "Private"

        #region Refresh    

        /// <summary>
        /// Refresh all the navigator including all the renderers
        /// </summary>
        /// <returns>Refresh Task</returns>
        new private Task Refresh()
        {
            // The `new` modifier hides the base Refresh; this version runs the base
            // CloseAllRenderers instead, which lets the override above reach the base close
            // without calling itself again.
            return base.CloseAllRenderers();
        }

        #endregion Refresh

        #region Show Warning for importing Factory Protected variables.

        /// <summary>
        /// Show the warning for factory protected variables.
        /// </summary>
        private void ShowWarningForFactoryProtectedVariable()
        {
            // The title, content, single OK button and warning severity all come from fixed
            // values, so the popup reads the same after a copy in either direction.
            PopUpMessage popUpMessage = new PopUpMessage
            {
                MessageContent = DeviceScreenResource.FactoryProtectedVariablesWarning,
                MessageTitle = DeviceScreenResource.FactoryProtectedVariablesWindowTitle,
                Button = PopUpMessageButton.OK,
                Severity = PopoUpMessageSeverity.Warning
            };
            // The popup is sent through the messenger to the main window and not shown by this
            // view model itself.
            Messenger.Send(MessengerName.MainWindow, MessageType.PopUpMessage, popUpMessage);
        }

        #endregion
        #endregion "Private"
    }
}
