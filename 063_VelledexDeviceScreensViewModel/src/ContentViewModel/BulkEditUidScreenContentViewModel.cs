using System;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Providers;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.BulkEdit.Implementation.Factories;
using Velledex.DeviceUI.BulkEdit.Implementation.ViewModels;
using Velledex.DeviceUI.BulkEdit.Interfaces;
using Velledex.DeviceUI.UidRenderer.Bootstrapping;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    /// <summary>
    /// Bulk edit of a node's parameters: the bulk-edit node model handler's renderer of the parameters the node's view
    /// lists (all of them, "other parameters"), each shown as its renderer's parameter view model.
    /// </summary>
    public class BulkEditUidScreenContentViewModel : UidScreenContentViewModel, IBulkEditHostCallback
    {
        private readonly string nodeBrowsePath;

        private bool isEnabled;

        private bool isLoading = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditUidScreenContentViewModel"/> class and starts making its renderer.
        /// </summary>
        /// <param name="nodeBrowsePath">The browse path of the node whose parameters are edited.</param>
        public BulkEditUidScreenContentViewModel(IBulkEditNodeModelHandler bulkEditNodeModelHandler, IRendererBootstrapper bootstrapper, IDeviceMessenger messenger,
            ILogger logger, IDeviceScreenErrorHandler errorHandler, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler,
            IRendererBehavior rendererBehavior, bool isSubwindow, string nodeBrowsePath)
            : base(LayoutFormat.BulkEdit, bootstrapper, logger, errorHandler, messenger, saveCancelServices, nodeModelHandler, rendererBehavior, isSubwindow, null)
        {
            BulkEditNodeModelHandler = bulkEditNodeModelHandler ?? throw new ArgumentNullException(nameof(bulkEditNodeModelHandler));
            this.nodeBrowsePath = nodeBrowsePath;
            BulkEditParameterViewModelFactory = new BulkEditParameterViewModelFactory(((RendererBootstrapper)bootstrapper).GetParameterViewModelFactory(DeviceScreenUidHostServices));
            BulkEditParameterViewModelListProvider = new DeviceParameterListProvider(bulkEditNodeModelHandler.DeviceView);
            InitializeViewModel();
            Task.Factory.StartNew(() =>
            {
                CreateDeviceRenderer();
                OnCreateDeviceRendererCompleted();
            });
        }

        /// <summary>Gets or sets a value indicating whether the bulk edit lists parameters to edit.</summary>
        public bool IsEnabled
        {
            get => isEnabled;
            set => RaiseAndSetIfChanged(nameof(IsEnabled), ref isEnabled, value);
        }

        /// <summary>Gets or sets a value indicating whether the renderer is being made.</summary>
        public bool IsLoading
        {
            get => isLoading;
            set => RaiseAndSetIfChanged(nameof(IsLoading), ref isLoading, value);
        }

        /// <summary>The handler that makes the bulk-edit renderers.</summary>
        protected IBulkEditNodeModelHandler BulkEditNodeModelHandler { get; }

        /// <summary>Makes a bulk-edit parameter view model of each listed parameter (through the renderer's parameter view models).</summary>
        protected IBulkEditParameterViewModelFactory BulkEditParameterViewModelFactory { get; }

        /// <summary>The parameters of the node's view.</summary>
        protected IBulkEditParameterViewModelListProvider BulkEditParameterViewModelListProvider { get; }

        /// <summary>Guards the renderer while it is assigned.</summary>
        protected object RendererLockObject { get; } = new object();

        /// <inheritdoc />
        public override object GetNode()
        {
            return nodeBrowsePath;
        }

        /// <summary>
        /// Makes the renderer of the node's other parameters and initializes it.
        /// </summary>
        protected override void CreateDeviceRenderer()
        {
            try
            {
                IBulkEditUidRenderer bulkEditUidRenderer = BulkEditNodeModelHandler.CreateOtherParametersBulkEditUidRenderer(BulkEditParameterViewModelFactory,
                    BulkEditParameterViewModelListProvider, DeviceScreenUidHostServices, this);
                bulkEditUidRenderer.InitializeAsync().GetAwaiter().GetResult();
                lock (RendererLockObject)
                {
                    UidRendererViewModel = bulkEditUidRenderer;
                }

                IsEnabled = CheckIfUidRendererHasParameters();
                IsLoading = false;
                DisplayType = DisplayTypeEnum.UidRenderer;
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(GetType().Name, "CreateDeviceRenderer", DeviceScreenResource.ErrorOnRefreshRenderer, ex, ErrorDisposition.Recoverable, this, ErrorDisplayType.ErrorMessage);
                UpdateDeviceStatus(DeviceScreenStatus.ErrorRefreshing);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the renderer lists any parameter.
        /// </summary>
        protected bool CheckIfUidRendererHasParameters()
        {
            return (UidRendererViewModel as TopLevelBulkEditMenuViewModel)?.HasParameters() == true;
        }
    }
}
