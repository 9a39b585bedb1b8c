// Left out of the build (see the project file): members of other versions of DeviceScreen, moved here unchanged from the kept
// DeviceScreen files (each block names the file it came from): second and third copies of members declared there, and members
// that run over fields, methods, message types and classes this version declares nowhere.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Factory;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.View;

namespace Velledex.DeviceScreens
{
    public partial class DeviceScreen
    {
        // From DeviceScreen.OtherVersionSubWindows.cs:
		/// <summary>
		///     Handle the completion of a UID action.
		/// </summary>
		/// <param name="message">the message contains the unsolicited action view model.</param>
		private void OnUidActionCompleted(object message)
		{
			if (message == null)
				throw new ArgumentNullException(nameof(message));

			if (!(message is Velledex.DeviceScreens.ViewModel.ContentViewModel.UnsolicitedUidActionScreenContentContentViewModel))
				throw new InvalidDataException("message is not UnsolicitedUidActionScreenContentContentViewModel");

			// The type was checked above, so this cast cannot fail.
			Velledex.DeviceScreens.ViewModel.ContentViewModel.UnsolicitedUidActionScreenContentContentViewModel _message = (Velledex.DeviceScreens.ViewModel.ContentViewModel.UnsolicitedUidActionScreenContentContentViewModel)message;

			try
			{
				// Closing the sub window touches UI objects, so it runs on the dispatcher and
				// waits until it is done.
				Application.Current.Dispatcher.Invoke(() => { CloseUnsolicitedActionScreenSubWindow(_message); });
			}
			catch (Exception ex)
			{
				Velledex.DeviceScreens.ErrorHandler.HandleError("DeviceScreen", "OnUidActionCompleted", "Launch Method Error", ex);
			}
		}

        // From DeviceScreen.OtherVersionSubWindows.cs:
		/// <summary>
		///     Remove Sub Window from the List
		/// </summary>
		/// <param name="contentViewModel">View model for the content to be removed</param>
		private void RemoveSubWindowFromTheList(ISubWindowContent contentViewModel)
		{
			if (contentViewModel == null)
				throw new ArgumentNullException(nameof(contentViewModel));

			try
			{
				// The content is removed from _subWindows whatever the mode, so later pause, resume and
				// close calls no longer reach it.
				if (_subWindows.Any(s => s == contentViewModel))
				{
					_subWindows.Remove(contentViewModel);
				}

				// In full windows mode the other screen owns the sub windows, so closing is passed
				// to it and the local window list is left untouched.
				if (_deviceScreenMode == DeviceScreenMode.FullWindowsMode && _deviceScreenFullCallBack != null)
				{
					_deviceScreenFullCallBack.CloseSubWindow(contentViewModel);
					return;
				}

				DeviceScreenWindow deviceScreenSubWindow = null;

				// SubWindowsList is changed on the UI thread, so removal runs through the
				// dispatcher.
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
				{
					deviceScreenSubWindow = SubWindowsList?.FirstOrDefault(w => w.Content == contentViewModel);

					if (deviceScreenSubWindow != null)
						SubWindowsList.Remove(deviceScreenSubWindow);

					CleanupParameters();
				}));
			}
			catch (Exception ex)
			{
				Velledex.DeviceScreens.ErrorHandler.HandleError("DeviceScreen", "RemoveSubWindowFromTheList", DeviceScreenResource.ErrorOnRemoveSubwindow, ex);
			}
		}

        // From DeviceScreen.ClosingAndUipCallbacks.cs:
        private void OnUidActionCompleted(ActionStateEnum res, object result)
        {
            try
            {
                // The result is released only when it implements IDisposable; any other result, or
                // null, is ignored, and a failing Dispose goes to the error handler.
                var scanDeviceUidProgress = result as IDisposable;

                if (scanDeviceUidProgress != null)
                {
                    scanDeviceUidProgress.Dispose();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(nameof(DeviceScreen), "OnUidActionCompleted", "Method Complete Error", ex);
            }
        }

        // From DeviceScreen.ClosingAndUipCallbacks.cs:
    /// <summary>
    /// When a recieved actionId is done, this method is called to remove the corresponding method from the action dictionary
    /// </summary>
    private void OnUidActionCompleted(object message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            if (!(message is ActionId))
            {
                throw new InvalidDataException("message is not ActionId");
            }
            ActionId actionId = message as ActionId;
            // Any failure while removing or dispatching is passed to the error handler and never
            // thrown back to the sender of the message.
            try
            {
                // Only a successful removal with a non-null view goes on; an id that is not in the
                // dictionary, or that was already removed, is ignored without error.
                if (this._pendingActions.TryRemove(actionId, out var deviceScreenMethodView) && deviceScreenMethodView != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (deviceScreenMethodView != null)
                        {
                            return;
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(nameof(DeviceScreen), "Close Unsolicited UI Action View", "Unsolicited UI Action Error", ex);
            }
        }
    
        // From DeviceScreen.ShellAndActionWindows.cs (CheckSisLock, DisplayJobInProgressAsync, LaunchJobInProgressViewAsync, CheckandUpdateHighLatencyWarning):
        #region Check SIS Lock
        /// <summary>
        /// To check whether device has SIS Lock enabled
        /// </summary>
        private List<INodeDetails> CheckSisLock(List<IDevicePermissionResult> permissionResults, List<INodeDetails> nodeDetailsList)
        {
            // The caller receives the same list instance back. Its IsSisLocked flags are updated
            // in place.
            string message = string.Empty;

            bool isSisLocked = false;
            DeviceScreenLogEntry logEntry;
            try
            {
                if (permissionResults != null)
                {
                    logEntry = new DeviceScreenLogEntry("CheckSisLock Start.", TraceEventType.Information);

                    Logger.Log(logEntry);

                    // Indexes permissionResults and nodeDetailsList in parallel, so the two lists
                    // must be the same length and in the same node order. A shorter node list
                    // throws, and that is handled by the catch.
                    for (Int32 index = 0; index < permissionResults.Count; index++)
                    {
                        // Only a denial whose reason is SisDeviceLock marks the node as locked.
                        // Denials for other reasons leave the flag untouched.
                        if (permissionResults[index].Permission == DevicePermission.HasNoPermission &&
                            permissionResults[index].Reason == DevicePermissionReason.SisDeviceLock) // User doesn't have SIS Permission.
                        {
                            logEntry = new DeviceScreenLogEntry("User has No Permission. Reason: DevicePermissionReason.SisDeviceLock", TraceEventType.Information);
                            Logger.Log(logEntry);

                            isSisLocked = true;
                            nodeDetailsList[index].IsSisLocked = isSisLocked;
                        }
                    }

                    // If any node is SIS locked, a warning is shown and the launch continues.
                    // Nodes that are not locked keep whatever IsSisLocked value they already had.
                    if (isSisLocked)
                    {
                        message = _deviceScreenAccessServices.GetPermissionString(DevicePermissionReason.SisDeviceLock);
                        ShowPopUpMessage(message,
                                         DeviceScreenResource.DeviceAccessTitle,
                                         PopUpMessageButton.OK,
                                         PopoUpMessageSeverity.Warning,
                                         null,
                                         null,
                                         false);
                    }
                    else
                    {
                        // With no SIS lock, this branch always shows the error popup and cancels
                        // the screen, even when every permission was granted and the message stays
                        // empty. The message used is the reason text of the first non-granted
                        // result.
                        message = string.Empty;
                        foreach (var permission in permissionResults)
                        {
                            if (permission.Permission == DevicePermission.HasPermission)
                            {
                                continue;
                            }

                            message = _deviceScreenAccessServices.GetPermissionString(permission.Reason);
                            break;
                        }

                        ShowPopUpMessage(message,
                                         DeviceScreenResource.DeviceAccessTitle,
                                         PopUpMessageButton.OK,
                                         PopoUpMessageSeverity.Error,
                                         null,
                                         null,
                                         false);

                        // Initialization is reported as completed before cancelling, so anything
                        // waiting on that event is released.
                        DeviceScreenEventAggregator?.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);
                        OnCancelDeviceScreen(null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Completion is also published on failure, so waiters are not left blocked when
                // the check throws.
                DeviceScreenEventAggregator?.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);

                ErrorHandler.HandleError(
                     typeof(DeviceScreen).Name,
                     nameof(CheckSisLock),
                     DeviceScreenResource.ErrorInitializingDeviceScreen,
                     ex,
                     ErrorDisposition.LaunchUnavailable,
                     null,
                     ErrorDisplayType.Popup);
            }

            logEntry = new DeviceScreenLogEntry("CheckSisLock End.", TraceEventType.Information);

            Logger.Log(logEntry);

            return nodeDetailsList;
        }
        #endregion

        #region Start JoB
        /// <summary>
        /// Awaits the whole job-in-progress launch, then closes the device screen only if the user
        /// cancelled it.
        /// </summary>
        private async Task DisplayJobInProgressAsync(INodeDetails nodeDetails)
        {
            var isCanceled = false;
            isCanceled = await LaunchJobInProgressViewAsync(nodeDetails);

            var logEntry = new DeviceScreenLogEntry(
                                DeviceScreenLogMessages.LaunchJinPCompleted()
                             , TraceLogType.LogAlways);
            Logger.Log(logEntry);

            if (true == isCanceled)
            {
                CancelDeviceScreen();
            }
        }

        /// <summary>
        /// Returns true only when the generic-page launch handler reports that Cancel was clicked.
        /// The job-in-progress path always returns false.
        /// </summary>
        private async Task<bool> LaunchJobInProgressViewAsync(INodeDetails nodeDetails)
        {
            DeviceScreenLogEntry logEntry = new DeviceScreenLogEntry(
                                                    DeviceScreenLogMessages.LaunchJinPStart((INodeSpecifier)nodeDetails)
                                                 , TraceLogType.LogAlways);

            Logger.Log(logEntry);
            var isCancelButtonClicked = false;

            try
            {
                //Set the default state in the device Model Provider
                _deviceModelProvider.SetDefaultState(nodeDetails.UiConfigurationData.Mode, nodeDetails.UiConfigurationData.Page, nodeDetails.UiConfigurationData.DeviceScreenId);

                var isSisLocked = nodeDetails.IsSisLocked;

                ObservableCollection<NodeDetails> currentAttachedNodes = nodeDetails.UiConfigurationData.CurrentAttachedNodes;

                //Create the UI Collection for the Attached Nodes
                var attachedNodes = new ObservableCollection<IAttachedNodeDetails>();

                if (currentAttachedNodes != null)
                {
                    foreach (var node in currentAttachedNodes)
                    {
                        attachedNodes.Add(new AttachedNodeDetails(node));
                    }

                    // The attached-nodes button is only turned on for more than one attached node.
                    // It is never turned off here.
                    if (attachedNodes.Count > 1)
                    {
                        _deviceModelProvider.ShouldShowAttachedNodesButton(true);
                    }
                }

                // Generic pages and OfflineConfigure use the launch handler, which can be
                // cancelled. All other nodes run the job in progress.
                if (true == DeviceScreenViewModelFactory.ShouldLaunchGenericPages(nodeDetails.DeviceTypeIdentifier) ||
                   ViewDataSource.OfflineConfigure == ((INodeSpecifier)nodeDetails).NodeViewDataSource)
                {
                     isCancelButtonClicked = await RunDeviceScreenLaunchHandlerAsync(nodeDetails);
                }
                else
                {
                    await RunJobInProgressAsync(nodeDetails, attachedNodes, isSisLocked);
                }
                // A SIS-locked node hides the snack bar after either launch path completes.
                if (isSisLocked)
                {
                    // Raise the indexchanged event to change the icons of the toolbar                    
                    DeviceScreenEventAggregator.GetEvent<SnackBarVisibilityEvent>().Publish(false);
                }
            }
            catch (Exception ex)
            {
                // The online launch-failure text is used here regardless of the node's data
                // source.
                var errorMessage = string.Format(DeviceScreenResource.OnlineDeviceScreenFailedToLaunch, nodeDetails.DeviceTag);
                ErrorHandler.HandleError(
                    typeof(DeviceScreen).Name,
                   nameof(LaunchJobInProgressViewAsync),
                    errorMessage,
                    ex,
                    ErrorDisposition.Continue,
                    null,
                    ErrorDisplayType.Popup);

                // Raise the indexchanged event to change the icons of the toolbar                    
                DeviceScreenEventAggregator.GetEvent<SnackBarVisibilityEvent>().Publish(false);
            }

            logEntry = new DeviceScreenLogEntry(
                                DeviceScreenLogMessages.LaunchJinPEnd()
                             , TraceLogType.LogAlways);


            Logger.Log(logEntry);
            // Runs after both success and failure. It needs _modelContext and its DeviceSession,
            // which are set in DisplayDeviceScreen.
            Logger.LogPerfMessage<DeviceScreenPerfLogEntry>(DeviceScreenLogMessages.LaunchJinPEnd(), new DeviceScreenLogger(_modelContext.DeviceSession.SessionKey, _modelContext.CampaignName, DeviceScreenMetrics.LaunchJobInProgressMetrics.ToString(), true));
            return isCancelButtonClicked;
        }
        #endregion

        #region Notifier Method High Latency Warning

        /// <summary>
        /// Check DoNotShowHighLatencyWarning Registry value and updates accordingly 
        /// </summary>
        private bool CheckandUpdateHighLatencyWarning(INodeDetails nodeDetails)
        {
            // The Alarms and Trends pages skip the warning and also skip the
            // _currentViewDataSource update below.
            if (_deviceModelProvider.SelectedPage == Page.Alarms || _deviceModelProvider.SelectedPage == Page.Trends)
            {
                return true;
            }

            // The warning is shown only for Online nodes, and only while the provider still says
            // to show it.
            if (_deviceModelProvider.ShouldShowHighLatencyWarning() && nodeDetails.NodeViewDataSource == ViewDataSource.Online)
            {
                var popUpResult = DisplayPopUpMessage(DeviceScreenResource.HighLatencyInfo,
                                                      DeviceScreenResource.HighLatencyTitle,
                                                      PopUpMessageButton.OKCancel,
                                                      PopoUpMessageSeverity.Warning, showDialogCheckBox: true);

                // The "don't show again" choice is saved whether the user pressed OK or Cancel.
                _deviceScreenNotifierCallback.UpdateHighLatencyNotifier(popUpResult.DontShowWarningDialog);

                if (popUpResult.InteractionResult == UserInteractionResult.Cancel)
                {
                    DeviceScreenEventAggregator?.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);
                    OnCancelDeviceScreen(null);
                    return false;
                }
            }

            _currentViewDataSource = nodeDetails.NodeViewDataSource;
            return true;
        }

        #endregion
    
        // From DeviceScreen.cs (InitializeDispatcher: the registrations of message types and handlers this version declares nowhere):
        private void InitializeDispatcherOtherVersion()
        {
            _messageDispatcher.Add(MessageType.CloseSubWindow, HandleCloseSubWindow);
            _messageDispatcher.Add(MessageType.RegenerateSubWindow, HandleSubWindow);
            _messageDispatcher.Add(MessageType.AddSubWindow, HandleAddSubWindow);
            _messageDispatcher.Add(MessageType.UpdateSubWindow, HandleSubWindowUpdate);
            _messageDispatcher.Add(MessageType.Exit, HandleExit);
            _messageDispatcher.Add(MessageType.InitializeDeviceScreen, HandleInitializeDeviceScreen);
            _messageDispatcher.Add(MessageType.LaunchUipWindowError, HandleLaunchUipWindowError);
            _messageDispatcher.Add(MessageType.LaunchModifyCriticalParametersWindow, HandleLaunchModifyCriticalParametersWindow);
            _messageDispatcher.Add(MessageType.SubWindowHidden, HandleSubWindowHidden);
            _messageDispatcher.Add(MessageType.ReadComplete, HandleReadComplete);
            _messageDispatcher.Add(MessageType.WriteComplete, HandleWriteComplete);
            _messageDispatcher.Add(MessageType.UserActionError, HandleUserActionError);
            _messageDispatcher.Add(MessageType.ReadActionError, HandleReadActionError);
            _messageDispatcher.Add(MessageType.WriteActionError, HandleWriteActionError);
            _messageDispatcher.Add(MessageType.UidActionError, HandleUidActionError);
            _messageDispatcher.Add(MessageType.EnableActionButtons, HandleEnableActionButtons);
            _messageDispatcher.Add(MessageType.UserQuestionResponse, HandleUserQuestionResponse);
            _messageDispatcher.Add(MessageType.ActionSelectionEvent, HandleActionSelectionEvent);
            _messageDispatcher.Add(MessageType.ErrorOccured, HandleErrorOccurred);
            _messageDispatcher.Add(MessageType.HideUserDialog, HandleHideActionDialog);
            _messageDispatcher.Add(MessageType.CopyAndVerifyAnotherDevice, HandleCopyAnotherDeviceDetails);
        }
    
        // From DeviceScreen.cs (handlers calling AddSubWindow and UpdateSubWindow, which this version declares nowhere):
        /// <summary>
        /// Handles updation of content
        /// </summary>
        /// <param name="obj">message object</param>
        private void HandleSubWindowUpdate(object obj)
        {
            // Content that is not ISubWindowContent is dropped silently; unlike adding, the update
            // runs on the calling thread.
            if (obj is ISubWindowContent)
            {
                UpdateSubWindow((ISubWindowContent)obj);
            }
        }

        /// <summary>
        /// To handle the Open Sub-Window messages from device window
        /// </summary>
        /// <param name="obj">message object</param>
        private void HandleAddSubWindow(object obj)
        {
            if (!(obj is ISubWindowContent))
            {
                return;
            }
            // Adding content touches WPF objects, so it is marshalled onto the UI thread; Invoke
            // blocks the calling thread until the add finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                AddSubWindow((ISubWindowContent)obj);
            });
        }

    
        // From DeviceScreen.cs (sub-window and critical-parameter handlers over ShowSubWindow, CloseSubwindowAsync and a three-argument SubWindowMessage, declared nowhere in this version):
        /// <summary>
        /// Handles sub windows actions
        /// </summary>
        /// <param name="obj">message object</param>
        private void HandleSubWindow(object obj)
        {
            if (obj is SubWindowMessage)
            {
                SubWindowMessage message = (SubWindowMessage)obj;
                // Showing the sub window runs on a thread-pool task that is not awaited, so the
                // message handler returns at once and exceptions from ShowSubWindow are not passed
                // back to the caller.
                Task.Run(async () =>
                {
                    await OpenSubWindow(message);
                });
            }
        }
        /// <summary>
        /// Asks for confirmation before launching the Modify Critical Parameters Window
        /// </summary>
        /// <param name="view">View instance</param>
        private void HandleModifyCriticalParameterAction(IView view)
        {
            if (view == null)
            {
                // The view is the content that gets closed below, so a missing view is rejected
                // before anything is logged or the user is asked.
                throw new ArgumentNullException(nameof(view));
            } 

            Logger.Log(new CriticalParametersLogEntry("Launching Modify Critical Parameters Window", TraceEventType.Information));
            IDeviceSelectionNotificationCallback deviceSelectionNotificationCallback = CurrentMainViewModel.DeviceScreenViewModel as IDeviceSelectionNotificationCallback;
            if (deviceSelectionNotificationCallback != null)
            {
                // The returned task is not awaited, so UserSelectedValue below is read straight
                // after the notification starts and reflects whatever the callback holds at that
                // moment.
                deviceSelectionNotificationCallback.NotifySelectionChangedAsync();
                // Only an explicit NO cancels; any other result, or a view model without this
                // callback, goes on to close the sub window.
                if (deviceSelectionNotificationCallback.UserSelectedValue() == UserInteractionResult.No)
                {
                    Logger.Log(new CriticalParametersLogEntry("User cancels the launching of Modify Critical Parameters Window", TraceEventType.Information));
                    return;
                }
            }
            // The close runs on a thread-pool task and is not awaited, so this method returns
            // before the sub window is closed and exceptions from the close are not seen here.
            Task.Run(async () =>
            {
                await CloseSubwindowAsync(new SubWindowMessage(MemberName, MessageType.CloseSubWindow,
                    view));
            });
        }
    
        // From DeviceScreen.CloseDeviceScreen.cs (sub-window content over _stepsComputeService, declared nowhere in this version; called by nothing):
        public async Task ShowSubWindowContentAsync(DeviceScreenWindow deviceWindow, IDeviceScreenSubWindowViewModel deviceScreenSubWindowVm, SubWindowMessage windowMessage)
        {
            if (deviceWindow == null)
            {
                throw new ArgumentNullException("deviceWindow");
            }

            if (deviceScreenSubWindowVm == null)
            {
                throw new ArgumentNullException("deviceScreenSubWindowVm");
            }

            if (windowMessage == null)
            {
                throw new ArgumentNullException("windowMessage");
            }

            try
            {
                // Title example: tag "PT-101", type "3051", revision "7" gives "PT-101 [3051 Rev.
                // 7]".
                ISubWindowContent content = await _subWindowContentFactory.CreateSubWindowContentAsync(windowMessage, _stepsComputeService, CurrentMainViewModel.DeviceTag + " [" + CurrentMainViewModel.DeviceType + " Rev. " + CurrentMainViewModel.DeviceRevision + "]");
                // Render priority applies the content and activates the window before the next
                // render pass.
                await Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    deviceWindow.SubWindowContent = content;
                    deviceWindow.ActivateWindowIfPossible();
                }));
            }
            catch (Exception e)
            {
                // Failures are reported in the notification area and not rethrown, so callers
                // never see them.
                ErrorHandler.HandleError("DeviceScreen", "GenerateSubWindowContent", DeviceScreenResource.ErrorOnOpenningNewWindow, e, ErrorDisposition.Continue, null, ErrorDisplayType.NotificationArea);
            }
        }
    
        // From DeviceScreen.CloseDeviceScreen.cs, CloseDeviceScreen(object): the branches for the unsolicited and method screens of a screen that hosts
        // such screens of its own (_unsolicitedScreen, _methodScreen, DeviceScreenMode.Unsolicited/Method, declared nowhere here):
        private void CloseDeviceScreenOtherVersion()
        {
            // An unsolicited or method screen owns its own close, so this returns early and skips
            // the parent notification, host close and subscription log.
            if (_deviceScreenMode == DeviceScreenMode.Unsolicited && _unsolicitedScreen != null)
            {
                _unsolicitedScreen.CloseDeviceScreen();
                return;
            }

            if (_deviceScreenMode == DeviceScreenMode.Method && _methodScreen != null)
            {
                _methodScreen.CloseDeviceScreen();
                return;
            }

        }
    
        // From DeviceScreen.DisplayAndReceive.cs, HandleDeviceScreenDisplay: the subscription of HandleLaunchModifyCriticalParameterWindow, declared nowhere here:
        private void SubscribeOtherVersion()
        {
                this.DeviceScreenEventAggregator.GetEvent<ShowModifyCriticalParameterWindowEvent>().Subscribe(this.HandleLaunchModifyCriticalParameterWindow);
        }
    
        // From DeviceScreen.ClosingAndUipCallbacks.cs (sub-window refocus over NavigationUidScreenContentViewModel, IUid.EndNodeKey and DeviceScreenMode.Dependent, declared nowhere here; and OnDataChangeFired over CloseOpenActions; called by nothing):
        private bool AddOrRefocusSubWindow(SubWindowMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            // Uid is tried before UidBase, so a message carrying both is matched by Uid alone, and
            // a message carrying neither gives false.
            if (message.Uid != null)

            {
                return AddOrRefocusSubWindow(message.Uid);
            }
            if (message.UidBase != null)
            {
                return AddOrRefocusSubWindow(message.UidBase);
            }
            return false;
        }
        private bool AddOrRefocusSubWindow(IUid uid)

        {
            if (uid == null)
            {
                return false;
            }
            // A sub-window counts as open when its end node key matches and it is either not a
            // navigation view model or one whose parent is not Hidden. The same test is repeated
            // in the lookup below, so the two must stay the same.
            if (!_subWindows.OfType<IUidScreenContentViewModel>().ToList().Any(w => w.Uid.EndNodeKey == uid.EndNodeKey && (w is NavigationUidScreenContentViewModel && (w as NavigationUidScreenContentViewModel).ParentVisibility != System.Windows.Visibility.Hidden || !((w is NavigationUidScreenContentViewModel) ))))
            {
                return false;
            }
            // Single throws if two open sub-windows share the end node key, so the list must hold
            // at most one visible window per key.
            IUidScreenContentViewModel subWindowUid = _subWindows.OfType<IUidScreenContentViewModel>().ToList().Single(w => w.Uid.EndNodeKey == uid.EndNodeKey && (w is NavigationUidScreenContentViewModel && (w as NavigationUidScreenContentViewModel).ParentVisibility != System.Windows.Visibility.Hidden || !((w is NavigationUidScreenContentViewModel) )));
            if (subWindowUid == null)
            {
                return false;
            }
            // Outside Dependent mode, or when there is no owner to refocus through, the lookup is
            // only run again on the UI thread and its result returned; nothing is brought to the
            // front.
            if (_deviceScreenMode != DeviceScreenMode.Dependent || _deviceScreenFullCallBack == null)
            {
                return Application.Current.Dispatcher.Invoke( 
                  delegate
                    {
                        return _subWindows.OfType<IUidScreenContentViewModel>().ToList().Any(w => w.Uid.EndNodeKey == uid.EndNodeKey && (w is NavigationUidScreenContentViewModel && (w as NavigationUidScreenContentViewModel).ParentVisibility != System.Windows.Visibility.Hidden || !((w is NavigationUidScreenContentViewModel) )));
                    }
                );
            }
            return _deviceScreenFullCallBack.RefocusExistingSubWindow((IContent)subWindowUid);
        }
        private bool AddOrRefocusSubWindow(IUidBase uidBase)
        {
            if (uidBase == null)
            {
                return false;
            }
            // Unlike the IUid overload, this one compares the key one level deeper, through
            // w.Uid.Uid, against the UidBase key.
            if (!_subWindows.OfType<IUidScreenContentViewModel>().ToList().Any(w => w.Uid.Uid.EndNodeKey == uidBase.EndNodeKey && (w is NavigationUidScreenContentViewModel && (w as NavigationUidScreenContentViewModel).ParentVisibility != System.Windows.Visibility.Hidden || !((w is NavigationUidScreenContentViewModel)))))
            {
                return false;
            }
            IUidScreenContentViewModel subWindowUid = _subWindows.OfType<IUidScreenContentViewModel>().ToList().Single(w => w.Uid.Uid.EndNodeKey == uidBase.EndNodeKey && (w is NavigationUidScreenContentViewModel && (w as NavigationUidScreenContentViewModel).ParentVisibility != System.Windows.Visibility.Hidden || !((w is NavigationUidScreenContentViewModel))));
            if (subWindowUid == null)
            {
                return false;
            }
            if (_deviceScreenMode != DeviceScreenMode.Dependent || _deviceScreenFullCallBack == null)
            {

                return Application.Current.Dispatcher.Invoke(
                  delegate
                  {
                      return _subWindows.OfType<IUidScreenContentViewModel>().ToList().Any(
                      w => w.Uid.Uid.EndNodeKey == uidBase.EndNodeKey && (w is NavigationUidScreenContentViewModel && (w as NavigationUidScreenContentViewModel).ParentVisibility != System.Windows.Visibility.Hidden || !((w is NavigationUidScreenContentViewModel))));
                  }
              );
            }
            return _deviceScreenFullCallBack.RefocusExistingSubWindow((IContent)subWindowUid);
        }
        private void OnDataChangeFired()
        {
            // Any change in the data closes every open action.
            CloseOpenActions();
        }
    }
}
