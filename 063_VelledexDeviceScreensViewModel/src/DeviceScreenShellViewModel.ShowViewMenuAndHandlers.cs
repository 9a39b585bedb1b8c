using System.Threading.Tasks;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Events;

namespace Velledex.DeviceScreens.ViewModel
{
    public partial class DeviceScreenShellViewModel
    {
        private bool isShowViewMenuEnabled;

        /// <summary>
        /// Gets whether the show-view menu is enabled for the device menu selected last.
        /// </summary>
        public bool IsShowViewMenuEnabled
        {
            get
            {
                return this.isShowViewMenuEnabled;
            }

            private set
            {
                this.isShowViewMenuEnabled = value;
                OnPropertyChanged("IsShowViewMenuEnabled");
            }
        }

        /// <summary>
        /// Enables or disables the show-view menu.
        /// </summary>
        /// <param name="isEnabled">Whether the view the selected menu shows is valid for the screen.</param>
        private void EvaluateShowViewMenu(bool isEnabled)
        {
            this.IsShowViewMenuEnabled = isEnabled;
        }

        /// <summary>
        /// Puts the shell back into its loading state for the screen of a newly selected node.
        /// </summary>
        private void CreateDeviceScreen()
        {
            this.IsInitializingView = true;
            this.DeviceScreenMessage = DeviceScreenResource.Loading;
            MainScreenStatusUpdate(DeviceScreenStatus.NotInitialized);
        }

        /// <summary>
        /// Creates the screen view model of the selected node through the view-model factory and makes it the shell's screen.
        /// </summary>
        /// <param name="selectedNodeInformation">The node selected and its node model handler.</param>
        /// <returns>The task of the operation.</returns>
        private Task OnInitializeView(ISelectedNodeInformation selectedNodeInformation)
        {
            INodeDetails nodeDetails = selectedNodeInformation.DeviceNodeModelHandler.NodeDetails;
            IDeviceScreenUiViewModel viewModel = this.viewModelFactory.CreateDeviceScreenViewModel(this.deviceModelProvider, this, nodeDetails);
            UpdateMainViewModel(viewModel, nodeDetails, this.deviceModelProvider, this.viewModelFactory, null);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The compared nodes changed: the window label is brought up to date for the screen's handler.
        /// </summary>
        /// <param name="nodes">The nodes compared.</param>
        private void OnCompareNodeSelectionChanged(CompareNodeDetails nodes)
        {
            UpdateWindowLabel();
        }

        /// <summary>
        /// A scan finished: its progress is no longer shown.
        /// </summary>
        /// <returns>The task of the operation.</returns>
        private Task HandleProcessScanCompletedAsync()
        {
            HandleIsScanProgressDisplayedAsync(false);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The bulk-edit view was opened: it becomes the selected device menu.
        /// </summary>
        /// <returns>The task of the operation.</returns>
        private Task HandleBulkEditViewAsync()
        {
            this.DeviceMenuSelected = DeviceMenu.BulkEdit;
            return Task.CompletedTask;
        }
    }
}
