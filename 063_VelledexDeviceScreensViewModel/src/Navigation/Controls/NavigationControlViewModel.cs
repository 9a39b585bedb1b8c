/*
 * Holds the device screen's root navigation menus in a concurrent dictionary keyed by menu type,
 * and coordinates their loading, renderers and tree refreshes. InitializeItemsAsync fills the
 * dictionary through the menu builder. Busy-status messages from the messenger re-check whether
 * every root has finished loading; once they all have, an error is raised if no root reports good
 * data. Save/cancel status calls are forwarded to the injected callback, and renderer operations
 * fan out to each root's display area. Refresh calls route node information to one root by menu
 * type, using the path last stored by SetSelectedNavigationItemPath.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.ViewModel.Navigation.Controls
{
    public class NavigationControlViewModel : DeviceScreenBaseViewModel, INavigationItemViewModelInitializer, INavigationControlViewModel, IRendererHandler, ISaveCancelCallback, IRootNavigationItemViewModelUpdater, IDisposable, IDeviceNodeSelectionCallback, ICompareNodeSelectionCallback, IMessengerMember
    {
        /// <summary>
        /// Taken only by CheckOverallBusyStatus, so concurrent busy checks, and the top-level check
        /// that its property setter triggers, run one at a time.
        /// </summary>
        private readonly object _lockObject = new object();

        private readonly ISaveCancelServices _saveCancelServices;
        /// <summary>
        /// Receiver of every UpdateDeviceScreenStatus, UpdateSaveAndCancelButton and
        /// UpdateBusyDeviceScreenMessage call made on this view model; the constructor rejects
        /// null.
        /// </summary>
        private readonly ISaveCancelCallback _saveCancelCallback;

        protected readonly IDeviceTypeInfoProvider _deviceTypeInfoProvider;
        protected readonly IDeviceModelProvider _deviceModelProvider;
        protected readonly bool _isHighLatency;
        protected readonly INavigationControlMenuBuilder _menuBuilder;

        private bool _isDisposed;

        #region Properties

        /// <summary>
        /// Last path passed to SetSelectedNavigationItemPath; the Refresh…NavigationTreeAsync
        /// methods pass it to the root, and RevertSelectedNavigationItemPath parses its first
        /// segment, so it must be set before either is used.
        /// </summary>
        private string _navigationItemPath;

        private INodeModelHandlerFactory _nodeModelHandlerFactory;
        public INodeModelHandlerFactory NodeModelHandlerFactory
        {
            get
            {
                return _nodeModelHandlerFactory;
            }
            set
            {
                _nodeModelHandlerFactory = value;
            }
        }

        /// <summary>
        /// Holds at most one root per DeviceMenu value; adding to or replacing entries in it raises
        /// no PropertyChanged, only assigning a new dictionary through RootMenus does.
        /// </summary>
        private ConcurrentDictionary<DeviceMenu, IRootNavigationItemViewModel> _rootMenus = new ConcurrentDictionary<DeviceMenu, IRootNavigationItemViewModel>();

        public ConcurrentDictionary<DeviceMenu, IRootNavigationItemViewModel> RootMenus
        {
            get
            {
                return _rootMenus;
            }
            set
            {
                _rootMenus = value;
                OnPropertyChanged(nameof(RootMenus));
            }
        }

        private bool _allTopLevelAreLoaded;
        public bool AllTopLevelAreLoaded
        {
            get
            {
                return _allTopLevelAreLoaded;
            }
            // Every assignment of true runs CheckLoadedTopLevelMenu again, even when the value was
            // already true, so each busy-status message received after loading finishes repeats
            // the good-data check.
            private set
            {
                _allTopLevelAreLoaded = value;
                if (_allTopLevelAreLoaded)
                {
                    CheckLoadedTopLevelMenu();
                }
            }
        }

        public MessengerName MemberName => MessengerName.DeviceScreenNavigationViewModel;

        private IDeviceMessenger _messenger;
        public IDeviceMessenger Messenger
        {
            get => _messenger;
            set => _messenger = value;
        }

        public NavigationControlViewModel(ILogger logger,
                                          IDeviceMessenger messenger,
                                          IDeviceScreenErrorHandler errorHandler,
                                          ISaveCancelServices saveCancelServices,
                                          ISaveCancelCallback saveCancelCallback,
                                          INavigationControlMenuBuilder menuBuilder)
            : base(logger, errorHandler)
        {
            // Only these three arguments are null-checked; menuBuilder may be null, and
            // TryMajorRebuild then reports success without building anything.
            if(messenger == null)
            {
                throw new ArgumentNullException(nameof(messenger));
            }
            if(saveCancelServices == null)
            {
                throw new ArgumentNullException(nameof(saveCancelServices));
            }
            if(saveCancelCallback == null)
            {
                throw new ArgumentNullException(nameof(saveCancelCallback));
            }

            _saveCancelServices = saveCancelServices;
            _saveCancelCallback = saveCancelCallback;
            _menuBuilder = menuBuilder;

            // Registers with the messenger passed in here; the Messenger property used by
            // DisplayMessage, CloseDeviceScreen and Dispose is set separately through its setter.
            messenger.Register(this);
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Contains no await, so the work runs synchronously and the returned task is already
        /// complete. The busy check runs against the roots stored before this call, then the
        /// rebuild runs.
        /// </summary>
        public virtual async Task<Status> InitializeItemsAsync()
        {
            var logEntry = new NavigationControlLogEntry(Logger, "InitializeItems");

            CheckOverallBusyStatus();

            logEntry.WriteTraceLogEntry("Exit");

            return TryMajorRebuild();
        }

        /// <summary>
        /// Builds the root menus with the menu builder and keeps each under its menu type.
        /// </summary>
        /// <returns>The builder's status; a success status when there is no builder.</returns>
        private Status TryMajorRebuild()
        {
            if (_menuBuilder == null)
            {
                return Status.CreateSuccessStatus();
            }

            BuildMenuResult result = _menuBuilder.BuildMenuList();
            // On a failed build or a null list, RootMenus is left as it was, but the builder's
            // failure status is still returned to the caller.
            if (result.Status.IsSuccessful && result.RootNavigationMenuList != null)
            {
                foreach (IRootNavigationItemViewModel root in result.RootNavigationMenuList)
                {
                    // The indexer overwrites any root already stored for the same menu type; roots
                    // from earlier builds whose type is absent from this list stay in the
                    // dictionary.
                    RootMenus[root.RootMenuType] = root;
                }

                // Raised by hand because the writes above change the dictionary's contents without
                // going through the RootMenus setter.
                OnPropertyChanged(nameof(RootMenus));
            }

            return result.Status;
        }

        public void Receive(MessageType type, object message)
        {
            try
            {
                // A lost connection is acknowledged with no action, and message types other than
                // the two checked here are ignored.
                if (type == MessageType.ConnectionLost)
                {
                    return;
                }

                if (type == MessageType.BusyStatusChanged)
                {
                    CheckOverallBusyStatus();
                }
            }
            catch(Exception ex)
            {
                // Any failure while handling a message is shown as a popup with the Continue
                // disposition instead of propagating back into the messenger.
                ErrorHandler.HandleError(nameof(NavigationControlViewModel), nameof(Receive), 
                                         DeviceScreenResource.ErrorOnReceive, ex, ErrorDisposition.Continue, null, ErrorDisplayType.Popup);
            }
        }

        private void CheckOverallBusyStatus()
        {
            lock (_lockObject)
            {
                // Starts true and turns false at the first root that is not DoneLoading; after
                // that it never turns back. For roots with DoneLoading true, false, true the
                // result is false.
                bool allDone = true;

                var roots = RootMenus?.Values.ToList();

                if (roots != null)
                {
                    roots.ForEach(r =>
                                  {
                                      if (allDone)
                                      {
                                          allDone = r.DoneLoading;
                                      }
                                  });
                }

                // An empty dictionary gives a count of 0, so the comparison is false and
                // AllTopLevelAreLoaded stays false even though allDone is still true.
                AllTopLevelAreLoaded = allDone && roots?.Count > 0;
            }
        }

        private void CheckLoadedTopLevelMenu()
        {
            // Turns true at the first root whose IsDataGood is true and keeps that value, so one
            // good root is enough: IsDataGood false, true, false gives true and no error.
            bool allWorking = false;

            var roots = RootMenus?.Values.ToList();

            roots?.ForEach(r =>
                          {
                              if (!allWorking)
                              {
                                  allWorking = r.IsDataGood;
                              }
                          });

            if (allWorking == true)
            {
                return;
            }

            // Reached only when the dictionary is empty or no root has good data.
            ErrorHandler?.HandleError(nameof(NavigationControlViewModel), "CheckLoadedTopLevelMenu", 
                                      DeviceScreenResource.ErrorNoValidTopLevel);
        }

        /// <summary>
        /// These four methods only forward to the save/cancel callback, unchanged.
        /// </summary>
        public void UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum status)
        {
            _saveCancelCallback?.UpdateDeviceScreenStatus(status);
        }

        public void UpdateDeviceScreenStatus(DeviceScreenStatus status)
        {
            _saveCancelCallback?.UpdateDeviceScreenStatus(status);
        }

        public void UpdateSaveAndCancelButton(bool isEditInProgress)
        {
            _saveCancelCallback?.UpdateSaveAndCancelButton(isEditInProgress);
        }

        public void UpdateBusyDeviceScreenMessage(string message)
        {
            _saveCancelCallback?.UpdateBusyDeviceScreenMessage(message);
        }

        public async Task CloseAllRenderers()
        {
            if (RootMenus == null)
            {
                return;
            }

            // Iterates over a snapshot so the dictionary can change while the loop awaits. Roots
            // are closed one after another, each await finishing before the next root starts.
            List<IRootNavigationItemViewModel> roots = RootMenus.Values.ToList();
            foreach (IRootNavigationItemViewModel r in roots)
            {
                if (r == null)
                {
                    continue;
                }
                if (r.DisplayAreaViewModel == null)
                {
                    continue;
                }
                await r.DisplayAreaViewModel.CloseAllRenderers();
            }
        }

        public void PreprocessUidRenderers()
        {
            // Same pattern as the refresh and revert methods below: snapshot the roots, skip null
            // roots and roots with no display area, and call the display area synchronously.
            List<IRootNavigationItemViewModel> roots = RootMenus?.Values.ToList();
            if (roots == null)
            {
                return;
            }

            foreach (IRootNavigationItemViewModel r in roots)
            {
                if (r == null)
                {
                    continue;
                }
                if (r.DisplayAreaViewModel == null)
                {
                    continue;
                }
                r.DisplayAreaViewModel.PreprocessUidRenderers();
            }
        }
        public void RefreshUidRenderers()
        {
            List<IRootNavigationItemViewModel> roots = RootMenus?.Values.ToList();
            if (roots == null)
            {
                return;
            }

            foreach (IRootNavigationItemViewModel r in roots)
            {
                if (r == null)
                {
                    continue;
                }
                if (r.DisplayAreaViewModel == null)
                {
                    continue;
                }
                r.DisplayAreaViewModel.RefreshUidRenderers();
            }
        }
        public void RevertUidRenderers()
        {
            List<IRootNavigationItemViewModel> roots = RootMenus?.Values.ToList();
            if (roots == null)
            {
                return;
            }

            foreach (IRootNavigationItemViewModel r in roots)
            {
                if (r == null)
                {
                    continue;
                }
                if (r.DisplayAreaViewModel == null)
                {
                    continue;
                }
                r.DisplayAreaViewModel.RevertUidRenderers();
            }
        }

        public async Task RefreshProcessVariableNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            var logEntry = new NavigationControlLogEntry(Logger, "RefreshProcessVariableNavigationTreeAsync");

            // The indexer throws KeyNotFoundException when no ProcessVariables root is stored, and
            // the cast throws InvalidCastException when the stored root does not implement the
            // single-node updater.
            var t = ((ISingleNodeRootNavigationItemTopLevelUpdater)RootMenus[DeviceMenu.ProcessVariables]).RefreshChildrenAsync(nodeInformation, _navigationItemPath);

            logEntry.WriteTraceLogEntry("Wait");

            // ConfigureAwait(false) lets the rest of the method, including the exit log, resume
            // off the caller's synchronization context.
            await t.ConfigureAwait(false);

            logEntry.WriteTraceLogEntry("Exit");
        }

        public async Task RefreshDiagnosticsNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            var logEntry = new NavigationControlLogEntry(Logger, "RefreshDiagnosticsNavigationTreeAsync");

            var t = ((ISingleNodeRootNavigationItemTopLevelUpdater)RootMenus[DeviceMenu.DeviceDiagnostics]).RefreshChildrenAsync(nodeInformation, _navigationItemPath);

            logEntry.WriteTraceLogEntry("Wait");

            await t.ConfigureAwait(false);

            logEntry.WriteTraceLogEntry("Exit");
        }

        public async Task RefreshMaintenanceNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            var logEntry = new NavigationControlLogEntry(Logger, "RefreshMaintenanceNavigationTreeAsync");

            var t = ((ISingleNodeRootNavigationItemTopLevelUpdater)RootMenus[DeviceMenu.Maintenance]).RefreshChildrenAsync(nodeInformation, _navigationItemPath);

            logEntry.WriteTraceLogEntry("Wait");

            await t.ConfigureAwait(false);

            logEntry.WriteTraceLogEntry("Exit");
        }

        public async Task RefreshConfigureNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            var logEntry = new NavigationControlLogEntry(Logger, "RefreshConfigureNavigationTreeAsync");

            var t = ((ISingleNodeRootNavigationItemTopLevelUpdater)RootMenus[DeviceMenu.Configure]).RefreshChildrenAsync(nodeInformation, _navigationItemPath);

            logEntry.WriteTraceLogEntry("Wait");

            await t.ConfigureAwait(false);

            logEntry.WriteTraceLogEntry("Exit");
        }

        public async Task RefreshOfflineConfigureNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            var logEntry = new NavigationControlLogEntry(Logger, "RefreshOfflineConfigureNavigationTreeAsync");

            // Uses the same Configure root as the online refresh; only the log entry name differs.
            var t = ((ISingleNodeRootNavigationItemTopLevelUpdater)RootMenus[DeviceMenu.Configure]).RefreshChildrenAsync(nodeInformation, _navigationItemPath);

            logEntry.WriteTraceLogEntry("Wait");

            await t.ConfigureAwait(false);

            logEntry.WriteTraceLogEntry("Exit");
        }

        public void DisplayMessage(IPopUpMessage message)
        {
            // Delivered through the Messenger property to the device screen view model, and
            // closing the main window below works the same way.
            Messenger.Send(MessengerName.DeviceScreenViewModel, MessageType.DisplayMessage, message);
        }

        public void CloseDeviceScreen()
        {
            Messenger.Send(MessengerName.DeviceScreenViewModel, MessageType.CloseMainWindow, null);
        }

        public async Task RefreshCompareNavigationTreeAsync(List<ISelectedNodeInformation> nodeInformations)
        {
            var logEntry = new NavigationControlLogEntry(Logger, "RefreshCompareNavigationTreeAsync");

            // Only the first node information is used both for matching and for loading. An empty
            // list makes FirstOrDefault return null, so reading its path throws here.
            var firstNodePath = nodeInformations.FirstOrDefault().NavigationItemPath;

            bool isBound = false;
            foreach (var keyValuePair in RootMenus)
            {
                // Paths are compared exactly, and only the first root with a matching path is
                // loaded before the loop stops.
                if (keyValuePair.Value.NavigationItemPath == firstNodePath)
                {
                    var t = RootMenus[keyValuePair.Key].LoadTreeChildren(nodeInformations.FirstOrDefault());

                    logEntry.WriteTraceLogEntry("Wait");
                    await t.ConfigureAwait(false);

                    isBound = true;
                    break;
                }
            }

            if (!isBound)
            {
                // Thrown when no root's path equals the first node's path; the message carries
                // that node's device part number, or is empty if it has none.
                throw new Exception($"Part number {nodeInformations.FirstOrDefault()?.Device.PartNumber ?? string.Empty} of device type is not found for Compare!");
            }

            logEntry.WriteTraceLogEntry("Exit");
        }

        public IDisplayAreaViewModel GetCurrentlySelectedDisplayArea(DeviceMenu menu)
        {
            // Returns null when the dictionary is null or has no root for the requested menu.
            return RootMenus?.ContainsKey(menu) == true ? RootMenus[menu].DisplayAreaViewModel : null;
        }

        public void SetSelectedNavigationItemPath(string navigationItemPath)
        {
            _navigationItemPath = navigationItemPath;
        }

        /// <summary>
        /// Gets the path of the navigation item selected last.
        /// </summary>
        public string SelectedNavigationItemPath => _navigationItemPath;

        public void RevertSelectedNavigationItemPath(bool isDeviceConnected)
        {
            var previousNavigationItemPath = _navigationItemPath;

            // Takes the text before the first backslash as the menu name, so "Configure\Manual"
            // gives Configure. A failed parse leaves menu at default(DeviceMenu), and the
            // ContainsKey checks below then decide whether anything happens.
            Enum.TryParse(_navigationItemPath.Split('\\').FirstOrDefault(), out DeviceMenu menu);

            // Home, ProcessVariables and Tag are not restored while the device is disconnected;
            // selection falls back to the first selectable item of the Main root, if one is
            // stored.
            if ((menu == DeviceMenu.Home || menu == DeviceMenu.ProcessVariables || menu == DeviceMenu.Tag) && !isDeviceConnected)
            {
                menu = DeviceMenu.Main;

                if (RootMenus.ContainsKey(menu) == false)
                {
                    return;
                }

                ((INavigationItemViewModel)RootMenus[menu]).SelectFirstSelectableMenu();
                return;
            }

            if (RootMenus.ContainsKey(menu) == false)
            {
                return;
            }

            ((INavigationItemViewModel)RootMenus[menu]).SetSelectedMenuAsync(previousNavigationItemPath);
        }

        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing after the first.
            if(_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (RootMenus != null)
                {
                    // Disposes roots from a snapshot; the dictionary itself is not cleared, so the
                    // disposed roots stay reachable through RootMenus.
                    foreach (var root in RootMenus.Values.ToList())
                    {
                        root.Dispose();
                    }
                }

                var messenger = Messenger;
                // Unregisters from whatever messenger the Messenger property holds at this point,
                // which may differ from the one registered in the constructor.
                messenger?.Unregister(this);
            }

            _isDisposed = true;
            base.Dispose(disposing);
        }

        #endregion Methods
    }
}
