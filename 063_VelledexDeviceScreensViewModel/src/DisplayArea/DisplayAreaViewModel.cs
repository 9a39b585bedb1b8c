using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DisplayArea
{
    /// <summary>
    /// Base of the display areas (single node, classic, compare): holds the content view shown in
    /// the display area, the renderers made so far (by navigation menu) and the default view shown
    /// while no renderer is assigned.
    /// </summary>
    public abstract class DisplayAreaViewModel : DeviceScreenBaseViewModel, IDisplayAreaViewModel
    {
        private IUidScreenContentViewModel deviceScreenUidRendererViewModel;
        private bool disposed;

        /// <summary>
        /// Initializes the display area with its default view and the screen's services.
        /// </summary>
        protected DisplayAreaViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler, IUidScreenContentViewModel defaultContentView, IDisplayAreaCallback callback,
            IDeviceMessenger messenger, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior)
            : base(logger, errorHandler)
        {
            if (defaultContentView == null)
            {
                throw new ArgumentNullException(nameof(defaultContentView));
            }

            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            this.DefaultScreenView = defaultContentView;
            this.Callback = callback;
            this.Messenger = messenger;
            this.SaveCancelServices = saveCancelServices;
            this.NodeModelHandler = nodeModelHandler;
            this.RendererBehavior = rendererBehavior;
            this.UidRendererViewModelCollection = new Dictionary<Guid, IUidScreenContentViewModel>();
            this.deviceScreenUidRendererViewModel = defaultContentView;
        }

        /// <summary>Gets the screen the display area reports its menu name and status to.</summary>
        protected IDisplayAreaCallback Callback { get; }

        /// <summary>Gets the messenger of the screen.</summary>
        protected IDeviceMessenger Messenger { get; }

        /// <summary>Gets the save/cancel services of the screen.</summary>
        protected ISaveCancelServices SaveCancelServices { get; }

        /// <summary>Gets the node model handler of the screen.</summary>
        protected INodeModelHandler NodeModelHandler { get; }

        /// <summary>Gets or sets the behavior the renderers are made with.</summary>
        protected IRendererBehavior RendererBehavior { get; set; }

        /// <summary>Gets the view shown while no renderer is assigned (status, errors).</summary>
        public IUidScreenContentViewModel DefaultScreenView { get; }

        /// <summary>Gets the renderers made so far, by navigation menu.</summary>
        public Dictionary<Guid, IUidScreenContentViewModel> UidRendererViewModelCollection { get; }

        /// <summary>Gets or sets the content view shown in the display area.</summary>
        public IUidScreenContentViewModel DeviceScreenUidRendererViewModel
        {
            get { return this.deviceScreenUidRendererViewModel; }
            set { this.RaiseAndSetIfChanged(ref this.deviceScreenUidRendererViewModel, value); }
        }

        /// <summary>Shows the content of the given navigation layout.</summary>
        public abstract Task UpdateContentAsync(IRendererLayout rendererLayout);

        /// <summary>Shows the default view with the given status.</summary>
        public void SetContentToStatusDisplay(DeviceScreenStatus deviceScreenStatus)
        {
            this.DefaultScreenView?.UpdateDeviceStatus(deviceScreenStatus);
            this.DeviceScreenUidRendererViewModel = this.DefaultScreenView;
        }

        /// <summary>Prepares the shown renderer for a save.</summary>
        public virtual void PreprocessUidRenderers()
        {
            this.DeviceScreenUidRendererViewModel?.PreProcess();
        }

        /// <summary>Refreshes the shown renderer.</summary>
        public virtual void RefreshUidRenderers()
        {
            this.DeviceScreenUidRendererViewModel?.Refresh();
        }

        /// <summary>Reverts the shown renderer's edits.</summary>
        public virtual void RevertUidRenderers()
        {
            this.DeviceScreenUidRendererViewModel?.Revert();
        }

        /// <summary>
        /// Forgets the renderers made so far and shows the default view.
        /// </summary>
        public virtual Task CloseAllRenderers()
        {
            this.UidRendererViewModelCollection.Clear();
            this.DeviceScreenUidRendererViewModel = this.DefaultScreenView;
            return Task.CompletedTask;
        }

        /// <summary>Shows the given content view in the display area.</summary>
        protected Task AssignDeviceRenderer(IUidScreenContentViewModel contentViewModel)
        {
            this.DeviceScreenUidRendererViewModel = contentViewModel ?? this.DefaultScreenView;
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.UidRendererViewModelCollection.Clear();
            }

            this.disposed = true;
            base.Dispose(disposing);
        }
    }
}
