/*
 * View model for a device screen sub-window. It starts in a loading state, and AddContent then
 * attaches one content view model: it takes the content's label as title and tag, switches to the
 * UID layering when the content is a UID view, wraps the content's actions as action view models
 * and lifts the loading overlay. The content reports back through the
 * IDeviceScreenSubWindowCallBack methods to add or clear errors and to change the status text.
 * Every reported error is kept in a private list, reduced to one per description and copied into
 * ErrorsList, which shows at most three. When the window closes, the content may cancel the close;
 * if it does not, the shown errors are cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.ViewModel
{
    public class DeviceScreenSubWindowViewModel : DeviceScreenBaseViewModel, IDeviceScreenSubWindowViewModel, IDeviceScreenSubWindowCallBack
    {
        #region Constants

        /// <summary>
        /// While loading, the overlay at 100 sits above the UID layer at 50 and the UIP layer at
        /// 40. After AddContent it drops to 1, below both.
        /// </summary>
        private const int _constLoadingZindex = 100;
        private const int _constUidContentZindex = 50;
        private const int _constUipContentZindex = 40;
        /// <summary>
        /// Used as the starting z-order for both content layers before content arrives, and as the
        /// overlay's z-order once loading ends.
        /// </summary>
        private const int _constDefaultValue = 1;

        #endregion Constants

        #region Fields

        private IUidScreenContentViewModel _deviceScreenUidVm;
        /// <summary>
        /// Set only in AddContent and null before that call.
        /// </summary>
        private ISubWindowContent _deviceScreenContentViewModel;
        private string _deviceTag;
        private string _deviceWindowTitle;
        /// <summary>
        /// Holds every reported error, including ones with the same description. ErrorsList is only
        /// the displayed subset rebuilt from this list.
        /// </summary>
        private readonly List<DeviceScreenError> _deviceScreenErrorList;
        private string _loadingMessage;
        private int _loadingZorder;
        private int _uidContentZorder;
        private int _uipContentZorder;
        private bool _isLoading;
        private bool _isUidView;
        private bool _isUipView;
        private string _deviceStatus;
        private IDeviceScreenToolBarViewModel _deviceScreenToolBarViewModel;
        private FastThreadSafeCollection<DeviceScreenError> _errorsList;
        private FastThreadSafeCollection<IDeviceScreenActionViewModel> _deviceScreenActions;

        #endregion Fields

        #region Properties

        public IUidScreenContentViewModel DeviceScreenUidVm
        {
            get { return _deviceScreenUidVm; }
            set
            {
                _deviceScreenUidVm = value;
                OnPropertyChanged(nameof(DeviceScreenUidVm));
            }
        }

        public ISubWindowContent DeviceScreenContentViewModel
        {
            get { return _deviceScreenContentViewModel; }
        }

        public string DeviceWindowTitle
        {
            get { return _deviceWindowTitle; }
            set
            {
                _deviceWindowTitle = value;
                OnPropertyChanged(nameof(DeviceWindowTitle));
            }
        }

        /// <summary>
        /// The private setter is used once, in the constructor, and raises no change notification,
        /// so bindings keep the same collection instance.
        /// </summary>
        public FastThreadSafeCollection<DeviceScreenError> ErrorsList
        {
            get { return _errorsList; }
            private set
            {
                _errorsList = value;
            }
        }

        public FastThreadSafeCollection<IDeviceScreenActionViewModel> DeviceScreenActions
        {
            get { return _deviceScreenActions; }
            private set
            {
                _deviceScreenActions = value;
            }
        }

        public string LoadingMessage
        {
            get { return _loadingMessage; }
            set
            {
                _loadingMessage = value;
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        public int LoadingZorder
        {
            get { return _loadingZorder; }
            set
            {
                _loadingZorder = value;
                OnPropertyChanged(nameof(LoadingZorder));
            }
        }

        public int UidContentZorder
        {
            get { return _uidContentZorder; }
            set
            {
                _uidContentZorder = value;
                OnPropertyChanged(nameof(UidContentZorder));
            }
        }

        public int UipContentZorder
        {
            get { return _uipContentZorder; }
            set
            {
                _uipContentZorder = value;
                OnPropertyChanged(nameof(UipContentZorder));
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public bool IsUidView
        {
            get { return _isUidView; }
            set
            {
                _isUidView = value;
                OnPropertyChanged(nameof(IsUidView));
            }
        }

        public bool IsUipView
        {
            get { return _isUipView; }
            set
            {
                _isUipView = value;
                OnPropertyChanged(nameof(IsUipView));
            }
        }

        public string DeviceStatus
        {
            get { return _deviceStatus; }
            set
            {
                _deviceStatus = value;
                OnPropertyChanged(nameof(DeviceStatus));
            }
        }

        public string DeviceTag
        {
            get { return _deviceTag; }
            set
            {
                _deviceTag = value;
                OnPropertyChanged(nameof(DeviceTag));
            }
        }

        public IDeviceScreenToolBarViewModel DeviceScreenToolBarViewModel
        {
            get { return _deviceScreenToolBarViewModel; }
            set
            {
                _deviceScreenToolBarViewModel = value;
                OnPropertyChanged(nameof(DeviceScreenToolBarViewModel));
            }
        }

        #endregion Properties

        #region Constructor

        public DeviceScreenSubWindowViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler)
            : base(logger, errorHandler)
        {
            try
            {
                // If any initialisation step throws, the catch logs the failure as critical and
                // rethrows it wrapped, so the object is never handed out half built.
                ErrorsList = new FastThreadSafeCollection<DeviceScreenError>();
                DeviceScreenActions = new FastThreadSafeCollection<IDeviceScreenActionViewModel>();
                _deviceScreenErrorList = new List<DeviceScreenError>();
                IsLoading = true;
                LoadingMessage = DeviceScreenResource.Loading;
                UipContentZorder = _constDefaultValue;
                UidContentZorder = _constDefaultValue;
                LoadingZorder = _constLoadingZindex;
                IsUidView = false;
                IsUipView = false;
                // Sets the status text to the loading resource until the content reports its own
                // status.
                DeviceStatusUpdate(DeviceScreenStatus.Loading);
            }
            catch (Exception ex)
            {
                var errorDescription = string.Format(DeviceScreenResource.ErrorOnConstructor, GetType().Name);
                ErrorHandler.HandleError(GetType().Name, GetType().Name, errorDescription, ex, ErrorDisposition.Critical, null, ErrorDisplayType.EventLogAndLogger);
                throw new Exception(ErrorHandler.ExceptionMessageReThrow, ex);
            }
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// This method is to generation DeviceScreenActions
        /// </summary>
        private void GenerateDeviceScreenActions()
        {
            try
            {
                // Each action from the content is wrapped through AddActionToList. New actions are
                // appended without clearing the collection, so a second AddContent adds to the
                // actions already there.
                _deviceScreenContentViewModel.DeviceScreenActionsList.ForEach(AddActionToList);

                // cast _deviceScreenContentViewModel to UidBaseScreenContentViewModel And call UpdateActionsButton()
                if (_deviceScreenContentViewModel is UidBaseScreenContentViewModel)
                    (((UidBaseScreenContentViewModel)_deviceScreenContentViewModel)).UpdateActionsButton();
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so AddContent still goes on to clear the
                // loading state.
                ErrorHandler.HandleError(nameof(DeviceScreenSubWindowViewModel), nameof(GenerateDeviceScreenActions), "Failed to generate actions view model", ex, ErrorDisposition.Critical, null, ErrorDisplayType.EventLogAndLogger);
            }
        }

        /// <summary>
        ///  Add any newly created operator dialog to DeviceScreenWindow
        /// </summary>
        /// <param name="deviceScreenWindowContent"></param>
        public void AddContent(ISubWindowContent deviceScreenWindowContent)
        {
            // Throws before any state changes, so a null content leaves the window still loading.
            if (deviceScreenWindowContent == null)
                throw new ArgumentNullException(nameof(deviceScreenWindowContent));

            // The title is always replaced, even by an empty label. The tag is only replaced when
            // the label is non-empty, so an empty label keeps the previous tag.
            DeviceWindowTitle = deviceScreenWindowContent.SubWindowLabel;
            _deviceScreenContentViewModel = deviceScreenWindowContent;
            // Registers this window as the content's callback target, so the content can report
            // errors and status through the methods below.
            _deviceScreenContentViewModel.DeviceScreenSubWindowCallBack = this;

            if (!string.IsNullOrEmpty(deviceScreenWindowContent.SubWindowLabel))
                DeviceTag = deviceScreenWindowContent.SubWindowLabel;

            // For UID content the UID layer (50) goes above the UIP layer (40). Other content
            // leaves both layers at 1 and both view flags false.
            if (deviceScreenWindowContent is IUidScreenContentViewModel)
            {
                DeviceScreenUidVm = deviceScreenWindowContent as IUidScreenContentViewModel;
                UidContentZorder = _constUidContentZindex;
                UipContentZorder = _constUipContentZindex;
                IsUidView = true;
                IsUipView = false;
            }

            // Actions are built before the loading flag is cleared, so the window is not shown as
            // ready without its buttons.
            GenerateDeviceScreenActions();
            IsLoading = false;
            LoadingMessage = string.Empty;
            LoadingZorder = _constDefaultValue;
        }

        /// <summary>
        /// This method is to notify the window content on closing current window
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Cancel event argument</param>
        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // The content is asked first and can stop the close by setting e.Cancel.
            if (_deviceScreenContentViewModel != null)
                _deviceScreenContentViewModel.OnSubWindowClosing(sender, e);

            // Only the displayed errors are cleared. The private list of all reported errors keeps
            // its entries.
            if (!e.Cancel)
                ErrorsList.Clear();
        }
        /// <summary>
        ///This method is to update DeviceScreen Actions
        /// </summary>
        public void UpdateDeviceScreenActions()
        {
            // Actions are refreshed only for UID content. ToList iterates a snapshot, so changes
            // to the collection during UpdateAction do not disturb the loop.
            if (DeviceScreenContentViewModel is IUidScreenContentViewModel)
                DeviceScreenActions.ToList().ForEach(action => { action.UpdateAction(); });
        }

        /// <summary>
        /// This method is used to handle device screen errors.
        /// </summary>
        /// <param name="deviceScreenError">The device screen error.</param>
        public void HandleDeviceScreenError(IDeviceScreenError deviceScreenError)
        {
            // The error is stored as a DeviceScreenError, which is the type the private list and
            // ErrorsList hold.
            _deviceScreenErrorList.Add(deviceScreenError as DeviceScreenError);

            // Create a list of unique errorString
            var deviceScreenErrorList = _deviceScreenErrorList
                .GroupBy(x => x.ErrorDescription)
                .Select(group => group.First()).ToList();

            // The display is rebuilt from scratch on each report, so it always reflects the
            // current unique set, capped at three by AddErrorToList.
            ErrorsList.Clear();
            deviceScreenErrorList.ForEach(error =>
            {
                AddErrorToList(error);
            });
        }

        #region HandleClearDeviceScreenError
        public void HandleClearDeviceScreenError(IDeviceScreenError deviceScreenError)
        {
            // An error that is not in the list returns early and leaves the display untouched.
            if (!_deviceScreenErrorList.Any(x => x == deviceScreenError as DeviceScreenError))
                return;
            _deviceScreenErrorList.Remove(deviceScreenError as DeviceScreenError);
            // After a removal, another error with the same description can now be the first in its
            // group. For example, removing A from A and B "Timeout" makes B appear.
            var deviceScreenErrorList = _deviceScreenErrorList.GroupBy(x => x.ErrorDescription)
                .Select(group => group.First()).ToList();
            ErrorsList.Clear();
            deviceScreenErrorList.ForEach(error => { AddErrorToList(error); });

        }
        #endregion HandleClearDeviceScreenError
        /// <summary>
        /// Handle on device screen status change
        /// </summary>
        /// <param name="status"></param>
        public void DeviceStatusUpdate(DeviceScreenStatus status)
        {
            // Maps each listed status to its resource text. Any status not listed here leaves
            // DeviceStatus unchanged.
            switch (status)
            {
                case DeviceScreenStatus.Aborted:
                    DeviceStatus = DeviceScreenResource.StatusMethodAborted;
                    break;
                case DeviceScreenStatus.Busy:
                    DeviceStatus = DeviceScreenResource.StatusBusy;
                    break;
                case DeviceScreenStatus.Ready:
                    DeviceStatus = DeviceScreenResource.StatusReady;
                    break;
                case DeviceScreenStatus.Running:
                    DeviceStatus = DeviceScreenResource.StatusMethodRunning;
                    break;
                case DeviceScreenStatus.Loading:
                    DeviceStatus = DeviceScreenResource.StatusLoading;
                    break;
                case DeviceScreenStatus.Finished:
                    DeviceStatus = DeviceScreenResource.StatusMethodFinished;
                    break;
            }
        }
        #endregion Methods

        #region Private Methods
        /// <summary>
        /// This method is to create instance of DeviceScreenActionViewModel & add to DeviceScreenActionlist
        /// </summary>
        /// <param name="deviceScreenAction">DeviceScreenAction</param>
        private void AddActionToList(IDeviceScreenAction deviceScreenAction)
        {
            // Each wrapper gets this window's logger and error handler, so failures inside an
            // action are reported the same way as failures in the window.
            DeviceScreenActions.Add(new DeviceScreenActionViewModel(Logger, ErrorHandler, deviceScreenAction));
        }

        /// <summary>
        /// This method is used to add error to error collection.
        /// </summary>
        /// <param name="deviceScreenError">new error</param>
        private void AddErrorToList(DeviceScreenError deviceScreenError)
        {
            // Caps the display at three errors. With five unique descriptions, the first three are
            // shown and the others stay only in the private list until earlier errors are cleared.
            if (ErrorsList.Count < 3)
                ErrorsList.AddItem(deviceScreenError);
        }
        #endregion Private Methods
    }
}
