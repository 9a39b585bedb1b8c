/*
 * Presents an edit display node as a one-cell container that opens a sub-window when launched. The
 * constructor starts loading the node's content, label, help, visibility and pre-edit actions on a
 * background task. Launch either raises the sub-window callback at once or first runs the pre-edit
 * actions through the host action notification service. When those actions succeed, a queued work
 * item raises the callback with a read-only flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Actions;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    public class EditDisplayContainerViewModel : ContainerViewModel, IEditDisplayContainerViewModel, IActionStateNotification
    {
        /// <summary>
        /// Loading is started without being awaited, so the constructor returns before the label,
        /// help, visibility and pre-edit actions are filled in.
        /// </summary>
        public EditDisplayContainerViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator)
            : base(uidItem, logger, hostActionNotificationService, layoutManagerFactory, eventAggregator, false)
        {
            Logger.Log(new LogEntry($"{GetType().Name}", TraceEventType.Information));
            //Call LoadDataAsync to get the content and populate the properties
            Task.Factory.StartNew(LoadDataAsync).ConfigureAwait(false);
            // The work item that raises the callback reads this flag; while it is true, the
            // read-only flag depends only on IsReadOnly.
            _isPreActionComplete = true;
            LaunchCommand = new RelayCommand(LaunchSubWindow);
        }

        /// <summary>
        /// The command parameter is ignored; the bound command simply runs Launch.
        /// </summary>
        private void LaunchSubWindow(object obj)
        {
            Launch();
        }

        public ICommand LaunchCommand
        {
            get { return _launchCommand; }
            private set { _launchCommand = value; }
        }

        public IUidEditDisplayContent EditDisplayContent
        {
            get { return _editDisplayContent; }
            // LoadDataAsync writes the backing field directly, so loading raises no change
            // notification through this setter.
            set { RaiseAndSetIfChanged(nameof(EditDisplayContent), ref _editDisplayContent, value); }
        }

        public ResultList<IUidParameter> EditDisplayContentItemList
        {
            get { return _editDisplayContentItemList; }
            set { RaiseAndSetIfChanged(nameof(EditDisplayContentItemList), ref _editDisplayContentItemList, value); }
        }




        /// <summary>
        /// Launches an SubWindow if valid
        /// </summary>
        public void Launch()
        {
            // Any exception on the launch path, including one from enumerating the pre-edit action
            // list, is logged here and not rethrown.
            try
            {
                // Check the label and any pre-edit actions to determine what to do on launch
                var label = string.Empty;

                // An empty or null label falls back to the runtime type name, which identifies the
                // action invocation.
                if (!string.IsNullOrEmpty(Label))
                {
                    label = Label;
                }
                else
                {
                    label = GetType().Name;
                }

                if (_preEditActions.Any())
                {
                    // Invoke Subwindows PreEditAction
                    var launchActionSpecifier = new ClientInvokeActionSpecifier(label, _preEditActions,
                        this, this.RendererBehavior, true);

                    // The call returns at once; OnInvokeActionCompleted receives the result when
                    // the actions finish.
                    HostActionNotificationService.BeginInvokeActions(launchActionSpecifier, OnInvokeActionCompleted, this);
                }
                else
                {
                    // With no pre-edit actions, the callback gets only the node, with no read-only
                    // flag.
                    SubWindowLaunchNotificationCallback.Invoke(this.UidNode);
                }
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry($"[{GetType().Name}] Error: {e}", TraceEventType.Error));
            }
        }

        private void OnInvokeActionCompleted(IAsyncResult result)
        {
            try
            {
                // EndInvokeActions turns the async result into a Status; the flag is then set
                // whether or not the actions succeeded.
                Status status = HostActionNotificationService.EndInvokeActions(result);
                _isPreActionComplete = true;

                // On a failed status nothing further happens and the sub-window is not opened.
                if (status.IsSuccessful)
                {
                    base.QueueWork(null,
                        LauchSubWindowWorkItem,
                        args => { });
                }
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry($"An exception occurred while processing the {nameof(OnInvokeActionCompleted)} for PreEdit Action. Exception: {e}.", TraceEventType.Error));
            }
        }

        private void LauchSubWindowWorkItem(DoWorkEventArgs workItemParam)
        {
            // The node is cast to IUidEditDisplay for this callback overload. The sub-window opens
            // read-only if IsReadOnly is true or the flag is false; for example, IsReadOnly false
            // with the flag true gives an editable window.
            SubWindowLaunchNotificationCallback.Invoke((IUidEditDisplay) this.UidNode, IsReadOnly || !_isPreActionComplete);
        }
        public void CreateLayoutManager()
        {
            // Builds the layout manager from the current LayoutRule, so that rule must be set
            // before this is called.
            LayoutManager = this.LayoutManagerFactory.CreateLayoutManager(this.LayoutRule);
        }

        /// <summary>
        /// Loads the edit display content and its label, help, visibility and pre-edit actions.
        /// </summary>
        protected sealed override Task LoadDataAsync()
        {
            //Processing Main UID
            if (UidNode is IUidLayout<IUidEditDisplayContent> myEditDisplay)
            {
                // All work here runs synchronously, and every path returns an already completed
                // task.
                SingleResult<IUidEditDisplayContent> contentResults = myEditDisplay.GetContent();

                //Processing UIDs Content
                if (contentResults?.Data == null)
                {
                    // Missing content stops loading, so label, help, visibility and pre-edit
                    // actions keep their earlier values.
                    State = ItemState.DataUnavailable;
                    return Task.CompletedTask;
                }

                _editDisplayContent = contentResults.Data;
            }
            else
            {
                // A node that is not an edit display layout is only logged, and State is left
                // unchanged.
                Logger.Log(new LogEntry($"Error on LoadData(): UID Layout is null"));

                return Task.CompletedTask;
            }

            //Processing UIDs Label, Help
            var labelResults = _editDisplayContent.GetLabel();
            CheckReturnValue(labelResults);

            // The label's Data is assigned after CheckReturnValue whatever that check reports;
            // help and visibility follow the same pattern.
            Label = labelResults.Data;

            SingleResult<string> helpResult = _editDisplayContent.GetHelp();
            CheckReturnValue(helpResult);
            this.Help = helpResult.Data;

            SingleResult<bool> visibilityResult = _editDisplayContent.GetVisibility();
            CheckReturnValue(visibilityResult);
            this.Visibility = visibilityResult.Data;

            ResultList<IUidAction> actionResults = _editDisplayContent.GetPreEditActionList();

            if (actionResults.Status.IsSuccessful)
            {
                // Each result item is unwrapped to its Data, and the list is stored only when the
                // overall status is successful.
                _preEditActions = actionResults.ItemsList.Select(aa => aa.Data).ToList();
            }

            return Task.CompletedTask;
        }

        protected override void Dispose(bool disposing)

        {
            if(_isDisposed)
            {
                return ;
            }
            if (disposing)
            {
                // Unsubscribing runs on the thread pool and is not awaited, so it may finish after
                // disposal returns.
                Task dTask = Task.Run(async () =>
                {
                    await this.UnsubscribeAsync();
                });

                dTask.ConfigureAwait(false);

                SubWindowLaunchNotificationCallback = null;
                LaunchCommand = null;
            }

            // The flag is set before base disposal, so a repeated call returns at the guard.
            _isDisposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Action state updates are accepted but not acted on.
        /// </summary>
        public void UpdateState(ActionId actionId, ActionStateEnum actionState, ActionTypeEnum actionType, object clientState)
        {
        }

        protected override void AssignSpanCount()
        {
            //This Component is a Content (1x1)
            XSpanCount = 1;
            YSpanCount = 1;
        }

        #region Private Fields

        private ICommand _launchCommand;

        private IUidEditDisplayContent _editDisplayContent;

        private ResultList<IUidParameter> _editDisplayContentItemList;

        /// <summary>
        /// Filled only by a successful load; Launch uses it to choose between running actions and
        /// opening the sub-window directly.
        /// </summary>
        private IEnumerable<IActionBase> _preEditActions;

        private bool _isPreActionComplete;

        private bool _isDisposed;
        #endregion
    }
}
