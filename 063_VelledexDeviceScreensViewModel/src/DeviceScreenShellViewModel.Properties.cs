/*
 * Holds the shell view model's bindable state and a few private handlers that work on it. Most
 * setters store the value in a backing field and then raise OnPropertyChanged with the property
 * name as a string. The messenger, error list, progress tracker and command properties raise no
 * notification. The handlers keep a dictionary of parameters with pending writes, keyed by
 * reference id, and log each change to it. They also dispose the three screen view models, run
 * cancel on the current screen, and turn a chosen device menu into a call to EvaluateShowViewMenu.
 */
namespace Velledex.DeviceScreens.ViewModel
{
    #region Namespace

    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.ViewModels;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.Actions.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Common.Events;
    using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
    using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;

    #endregion

    /// <summary>
    /// view model class of device screen shell.
    /// </summary>
    public partial class DeviceScreenShellViewModel : DeviceScreenBaseViewModel, IDeviceScreenShellViewModel, IMessengerMember, IDeviceScreenMainWindowCallback, IDisposable
    {
        #region Public Properties

        /// <summary>
        /// gets or sets copy all ToRight button tooltip.
        /// </summary>
        public string CopyAllToRightButtonTooltip
        {
            get
            {
                return this.copyAllToRightButtonTooltip;
            }

            // The setter is private, so only this class can change the tooltip, and each change
            // raises a notification for the bound button.
            private set
            {
                this.copyAllToRightButtonTooltip = value;
                // The string must match the property name exactly. If it does not, views bound to
                // CopyAllToRightButtonTooltip are not refreshed.
                this.OnPropertyChanged("CopyAllToRightButtonTooltip");
            }
        }

        /// <summary>
        /// gets  current screen View model.
        /// </summary>
        public IDeviceScreenUiViewModel DeviceScreenViewModel
        {
            get
            {
                return this.deviceScreenUiViewModel;
            }

            set
            {
                this.deviceScreenUiViewModel = value;
                // Assigning here only swaps the reference and notifies. The old screen view model
                // is not disposed; ReleaseMemory is where disposal happens.
                OnPropertyChanged("DeviceScreenViewModel");
            }
        }

        /// <summary>
        /// gets offline device screen.
        /// </summary>
        public IDeviceScreenUiViewModel OfflineDeviceScreenViewModel
        {
            get
            {
                return this.offlineDeviceScreenViewModel;
            }

            set
            {
                this.offlineDeviceScreenViewModel = value;
                OnPropertyChanged("OfflineDeviceScreenViewModel");
            }
        }

        /// <summary>
        /// gets online device screen.
        /// </summary>
        public IDeviceScreenUiViewModel OnlineDeviceScreenViewModel
        {
            get
            {
                return this.onlineDeviceScreenViewModel;
            }

            set
            {
                this.onlineDeviceScreenViewModel = value;
                OnPropertyChanged("OnlineDeviceScreenViewModel");
            }
        }

        /// <summary>
        /// gets or sets tool bar.
        /// </summary>
        public IDeviceScreenToolBarViewModel DeviceScreenToolBarViewModel
        {
            get
            {
                return this.deviceScreenToolBarViewModel;
            }

            set
            {
                this.deviceScreenToolBarViewModel = value;
                OnPropertyChanged("DeviceScreenToolBarViewModel");
            }
        }

        /// <summary>
        /// gets or sets window label bar for the device screens.
        /// </summary>
        public string WindowLabel
        {
            get
            {
                return this.windowLabel;
            }

            // Every assignment raises a notification, even when the value does not change.
            set
            {
                this.windowLabel = value;
                OnPropertyChanged("WindowLabel");
            }
        }

        /// <summary>
        /// these member decides whether the device screen should reload or not
        /// </summary>
        public string TopLevelMenuSelected
        {
            get
            {
                return this.topLevelMenuSelected;
            }

            // Setting the same menu name again still raises TopLevelMenuSelected, so listeners
            // react to each assignment rather than only to changes.
            set
            {
                this.topLevelMenuSelected = value;
                OnPropertyChanged("TopLevelMenuSelected");
            }
        }

        /// <summary>
        /// gets or sets device screen menus selected.
        /// </summary>
        public DeviceMenu DeviceMenuSelected
        {
            get
            {
                return this.deviceScreenMenuViewModel;
            }

            // The backing field has a view-model name, but it holds a DeviceMenu enum value.
            set
            {
                this.deviceScreenMenuViewModel = value;
                OnPropertyChanged("DeviceMenuSelected");
            }
        }

        /// <summary>
        /// gets or sets Is current screen is loading.
        /// </summary>
        public bool IsInitializingView
        {
            get
            {
                return this.isInitializingView;
            }

            // OnIntializeViewCompletion sets this back to false, so views bound to it can show a
            // loading state until that callback runs.
            set
            {
                this.isInitializingView = value;
                OnPropertyChanged("IsInitializingView");
            }
        }

        /// <summary>
        /// gets or sets scanning device message to be displayed to the user.
        /// </summary>
        public string DeviceScreenMessage
        {
            get
            {
                return this.deviceScreenMessage;
            }

            set
            {
                this.deviceScreenMessage = value;
                OnPropertyChanged("DeviceScreenMessage");
            }
        }

        /// <summary>
        /// gets or sets messenger used for this member.
        /// </summary>
        public IDeviceMessenger Messenger
        {
            get
            {
                return this.messenger;
            }

            // No change notification is raised, so bindings do not see a replaced messenger.
            set
            {
                this.messenger = value;
            }
        }

        /// <summary>
        /// gets member name that is to be used for messaging.
        /// </summary>
        public MessengerName MemberName
        {
            get
            {
                // Returns the same fixed messenger name for every instance, whatever its state.
                return MessengerName.DeviceScreenMainViewModel;
            }
        }

        /// <summary>
        /// gets or sets any errors or exception messages to be shown.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Required Return type")]
        public FastThreadSafeCollection<DeviceScreenError> ErrorsList
        {
            get
            {
                return this.errorsList;
            }

            // Replacing the collection raises no notification. Views bound to the old instance
            // keep showing it.
            set
            {
                this.errorsList = value;
            }
        }

        /// <summary>
        /// gets or sets device status.
        /// </summary>
        public string DeviceStatus
        {
            get
            {
                return this.deviceStatus;
            }

            set
            {
                this.deviceStatus = value;
                OnPropertyChanged("DeviceStatus");
            }
        }

        /// <summary>
        /// gets or sets scan progress tracker.
        /// </summary>
        public IScanDeviceProgressTracker ScanDeviceProgressTracker
        {
            get
            {
                return this.scanDeviceProgressTracker;
            }

            // Stored without notification, so the tracker is meant to be read from code rather
            // than from a view binding.
            set
            {
                this.scanDeviceProgressTracker = value;
            }
        }

        /// <summary>
        /// gets or sets copy all to left command.
        /// </summary>
        public ICommand CopyAllToLeftCommand
        {
            get
            {
                return this.copyAllToLeftCommand;
            }

            // The command property is publicly settable and raises no notification, so it should
            // be set before a view binds to it.
            set
            {
                this.copyAllToLeftCommand = value;
            }
        }

        /// <summary>
        /// gets or sets copy all to right command.
        /// </summary>
        public ICommand CopyAllToRightCommand
        {
            get
            {
                return this.copyAllToRightCommand;
            }

            set
            {
                this.copyAllToRightCommand = value;
            }
        }

        /// <summary>
        /// gets or sets Save command.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return this.saveCommand;
            }

            // The setter is private and raises no notification, so the save command is only
            // assigned from inside this class.
            private set
            {
                this.saveCommand = value;
            }
        }

        /// <summary>
        /// gets or sets Cancel command.
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get
            {
                return this.cancelCommand;
            }

            // The cancel command is a DelegateCommand rather than a plain ICommand. Its handlers
            // appear to be CanExecuteCancelCommand and ExecuteCancelCommand below.
            set
            {
                this.cancelCommand = value;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// register the ull asynchronous parameter related changes
        /// </summary>
        /// <param name="parameterData">event data</param>
        [SuppressMessage("SonarQube", "S3215:callingBaseBefore", Justification = "Need to call partial class method before")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Maintains Sate")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Maintains Sate")]
        private void ParameterNotificationEvent(ParameteWithPendingWriteData parameterData)
        {
            // The parameter reference id is the dictionary key. Add and remove both depend on it,
            // so it identifies each tracked parameter.
            string paramRefIdExpr = parameterData.Parameter.ParameterReferenceId;
            IParameterViewModel paramRemoved = parameterData.Parameter;
            // The log text begins with the id and label, and a status phrase is appended once the
            // dictionary operation is done.
            string logMessage = "ParametePendingWriteNotificationEvent(): RefId=" + paramRefIdExpr + ", Label=" + paramRemoved.Label + "...\n";
            StringBuilder statusSb = new StringBuilder(logMessage);

            // A pending write adds the parameter; otherwise it is removed. Because TryAdd fails
            // when the key already exists, a repeated pending-write notice for id "A" keeps the
            // first entry and logs "NOT added".
            if (parameterData.HasPendingWrite)
            {
                // TryAdd leaves the existing entry untouched on a duplicate key, so the stored
                // view model is the one from the first notification.
                if (!this.parameterViewModelDictionary.TryAdd(paramRefIdExpr, parameterData.Parameter))
                {
                    statusSb.Append("Parameter is NOT added to the list");
                }
                else
                {
                    statusSb.Append("Parameter is added to the list");
                }
            }
            else if (!this.parameterViewModelDictionary.TryRemove(paramRefIdExpr, out paramRemoved))
            {
                // TryRemove fails when no entry exists for the id, for example when a cleared
                // notice arrives without an earlier pending one. Only the log records this.
                statusSb.Append("Parameter is NOT removed to the list");
            }
            else
            {
                statusSb.Append("Parameter is removed to the list");
            }

            // Every outcome, including a failed add or remove, is logged at Information level.
            ParameterLogEntry logEntry = new ParameterLogEntry(statusSb.ToString(), TraceEventType.Information);
            Logger.Log(logEntry);
        }

        /// <summary>
        /// completed handler of the asynchronous view initialization.
        /// </summary>
        /// <param name="state">handler object</param>
        private void OnIntializeViewCompletion(object state)
        {
            // The flag is cleared only here, so the loading state ends when the asynchronous
            // initialization reports completion.
            IsInitializingView = false;
        }

        /// <summary>
        /// Releases memory used.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Required as per design")]
        private void ReleaseMemory()
        {
            // Each screen view model is disposed and then its field is nulled, so calling
            // ReleaseMemory a second time skips the ones already released. The fields are cleared
            // directly, so no property change is raised.
            if (this.deviceScreenUiViewModel != null)
            {
                this.deviceScreenUiViewModel.Dispose();
                this.deviceScreenUiViewModel = null;
            }

            // The online and offline view models are disposed separately from the current one in
            // the same way.
            if (this.onlineDeviceScreenViewModel != null)
            {
                this.onlineDeviceScreenViewModel.Dispose();
                this.onlineDeviceScreenViewModel = null;
            }

            if (this.offlineDeviceScreenViewModel != null)
            {
                this.offlineDeviceScreenViewModel.Dispose();
                this.offlineDeviceScreenViewModel = null;
            }
        }

        /// <summary>
        /// tells whether the cancel command can be executed.
        /// </summary>
        /// <param name="parameter">command parameter</param>
        /// <returns>true</returns>
        private bool CanExecuteCancelCommand(object parameter)
        {
            // Always true, so the cancel command is never disabled.
            return true;
        }

        /// <summary>
        /// executes the cancel command.
        /// </summary>
        /// <param name="parameter">command parameter</param>
        private void ExecuteCancelCommand(object parameter)
        {
            // Forwards cancel to the current screen view model only, not to the online or offline
            // ones.
            DeviceScreenViewModel.Cancel();
        }

        /// <summary>
        /// handles the deive menu selected in toolbar
        /// </summary>
        /// <param name="deviceMenu">device menu to processes</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Need to do all cases")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Need to do all cases")]
        private void ProcessDeviceMenuSelected(DeviceMenu deviceMenu)
        {
            // Decides which flag is passed to EvaluateShowViewMenu. For ShowOfflineView with an
            // offline node whose data source is Configuration, the flag is true; with any other
            // data source it is false. A null view model skips the call entirely.
            switch (deviceMenu)
            {
                // NotDefined, copy view and compare view always pass true, without looking at any
                // data source.
                case DeviceMenu.NotDefined:
                case DeviceMenu.ShowCopyView:
                case DeviceMenu.ShowCompareView:
                    EvaluateShowViewMenu(true);
                    break;
                case DeviceMenu.ShowOfflineView:
                    // When the offline view model is null, nothing is evaluated and the previous
                    // menu state stays as it was.
                    if (OfflineDeviceScreenViewModel != null)
                    {
                        EvaluateShowViewMenu(OfflineDeviceScreenViewModel.GetNodeModelHandler().NodeDetails.NodeViewDataSource == ViewDataSource.Configuration);
                    }

                    break;
                // Online and device views both check the current screen view model. They pass true
                // only when its node data source is Measurement.
                case DeviceMenu.ShowOnlineView:
                case DeviceMenu.ShowDeviceView:
                    if (DeviceScreenViewModel != null)
                    {
                        EvaluateShowViewMenu(DeviceScreenViewModel.GetNodeModelHandler().NodeDetails.NodeViewDataSource == ViewDataSource.Measurement);
                    }

                    break;
                default:
                    // Any other DeviceMenu value passes false.
                    EvaluateShowViewMenu(false);
                    break;
            }
        }

        #endregion
    }
}
