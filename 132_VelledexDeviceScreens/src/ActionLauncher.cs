/*
 * Opens a user-action window when a UID action message arrives. HandleUserActionLaunch checks its
 * inputs and builds a bootstrapper and a screen content view model from the message. It then
 * queues creation of a DeviceScreenMethodView on a dispatcher and passes the view to the inherited
 * ShowUserAction. The constructor creates the scan-device progress tracker first, because every
 * launch hands ScanDeviceProgressTracker to the bootstrapper. When a user action completes, the
 * base handling runs and then the caller's callback.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.View;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceUI.Actions.Bootstrapping;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Windows;
using System.Windows.Threading;
using Velledex.DeviceScreens.Common;
using ActionStateEnum = Velledex.CCS.Common.Actions.ActionStateEnum;

namespace Velledex.DeviceScreens
{
    public class ActionLauncher : ScreenLauncher
    {
        private readonly Action _userActionCompletedCallback;
        private readonly IEventAggregator _eventAggregator;

        public override MessengerName MemberName { get { return MessengerName.ActionLauncher; } }

        public ActionLauncher(ILogger logger, Action userActionCompletedCallback, IEventAggregator eventAggregator, IModelContext modelContext, IModelFactory modelFactory, INodeDetails nodeDetails, IElectronicSignatureService eSignatureService)
            : base(logger, eSignatureService)
        {
            _eventAggregator = eventAggregator;
            // Stored unchecked; OnUserActionCompleted invokes it directly.
            _userActionCompletedCallback = userActionCompletedCallback;
            CreateScanDeviceProgressTracker(eventAggregator, nodeDetails, modelContext, modelFactory);
        }

        /// <summary>
        /// Runs the base completion handling first, then notifies the owner through the callback
        /// supplied at construction.
        /// </summary>
        protected override void OnUserActionCompleted(ActionStateEnum actionStateEnum, object state)
        {
            base.OnUserActionCompleted(actionStateEnum, state);
            _userActionCompletedCallback();
        }
        
        #region Event Handling

        public void HandleUserActionLaunch(string windowTitle, UidActionMessage actionMessage)
        {
            // Both checks run outside the try, so bad arguments reach the caller instead of
            // ErrorHandler.
            if (actionMessage == null)
                throw new ArgumentNullException("actionMessage");

            if (string.IsNullOrEmpty(windowTitle))
                throw new ArgumentNullException("windowTitle");

            try
            {
                // A new bootstrapper is built for each launch and shares this launcher's progress
                // tracker and event aggregator.
                UserActionBootstrapper actionBootStrapper = new UserActionBootstrapper(Logger, ScanDeviceProgressTracker, _eventAggregator);

                // Label, actions, renderer behaviour and async result all come from the message's
                // ClientInvokeActionSpecifier and AsyncResult, so a message missing its specifier
                // fails here and is reported through ErrorHandler.
                var methodViewModel = new UidUserActionScreenContentViewModel(actionMessage.ClientInvokeActionSpecifier.Label,
                                                                             actionMessage.ClientInvokeActionSpecifier.Actions,
                                                                             actionMessage.RendererBootstrapper,
                                                                             ErrorHandler,
                                                                             Logger,
                                                                             Messenger,
                                                                             actionBootStrapper,
                                                                             actionMessage.ClientInvokeActionSpecifier.RendererBehavior,
                                                                             actionMessage.AsyncResult) {
                                                                                 ViewModel = actionMessage.SubWindowContent,
                                                                                 MethodWindowTitle = windowTitle, 
                                                                                 WindowIcon = WindowIcon
                                                                             };

                // Prefers the WPF application's dispatcher; without an Application object it falls
                // back to Dispatcher.CurrentDispatcher, which belongs to the calling thread.
                var dispatcher = ((System.Windows.Application.Current != null) && (System.Windows.Application.Current.Dispatcher != null)) ? System.Windows.Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
                // The same priority is used for queuing and is passed on to ShowUserAction.
                var dispatcherPriority = DispatcherPriority.Render;
                dispatcher.BeginInvoke(dispatcherPriority, new Action(
                    () =>
                    {
                        // The window's owner comes from GetParentWindow, applied to the sub-window
                        // content view model.
                        DeviceScreenMethodView view = new DeviceScreenMethodView()
                                                          {DataContext = methodViewModel, Owner = GetParentWindow(methodViewModel.ViewModel)};
                        // The view's own dispatcher is passed so ShowUserAction works on the
                        // thread that created the view.
                        var uiDispatcher = view.Dispatcher;
                        ShowUserAction(methodViewModel, view, uiDispatcher, dispatcherPriority);
                    }));
            }
            catch (Exception ex)
            {
                // Only errors raised before the work is queued arrive here; the queued lambda runs
                // later, outside this try.
                ErrorHandler.HandleError("DeviceScreen", "HandleUserActionLaunch", "Launch Method Error", ex);
            }
        }

        #endregion Event Handling
        
    }
}
