/*
 * Prepares a menu item that opens an edit-display subwindow. InitializeDataAsync casts the item's
 * node to an edit-display layout and reads its content on a pool thread through CastNode, which
 * fills Label and TooltipHelp under a lock and yields a Status. Only when that status succeeds
 * does it create LaunchCommand and mark the item ready for subscription; on an unsuccessful
 * content result, CastNode sets the item to Stopped. Running the command calls the selection
 * callback and then passes the node to the subwindow launch callback, logging any exception.
 */
namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.MenuContainedItems
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Common;

    using CCS.Common.Logging.Interfaces;

    using CCS.Common.Status;

    using Utilities.Common.Command;

    using CCS.Client.Interfaces;
    using CCS.Client.Interfaces.Results;
    using UidRenderer.Interfaces;

    #endregion

    public class MenuContainedEditDisplayViewModel : MenuContainedItemViewModel
    {

        #region Fields

        // Callback to the component gallery to notify it of subwindow launch status
        private readonly IMenuItemCallback _selectionNotifierCallback;

        // Subwindow launch notification delegate
        private readonly ISubWindowLaunchNotificationCallback _subWindowLaunchNotificationCallback;

        /// <summary>
        /// Serializes CastNode bodies so overlapping initializations on pool threads do not
        /// interleave writes to Label, TooltipHelp and State.
        /// </summary>
        private readonly object _lockObject = new object();

        #endregion

        #region Constructor

        /// <summary>
        /// Either callback may be null; OnLaunchCommandExecute skips whichever one is missing.
        /// </summary>
        public MenuContainedEditDisplayViewModel(IUidBase uidItem,
                                                 ILogger logger,
                                                 IActionNotificationService hostActionNotificationService,
                                                 ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback,
                                                 IMenuItemCallback selectionNotifierCallback,
                                                 Utilities.Common.ViewDataSource view)
            : base(uidItem, logger, hostActionNotificationService, view)
        {
            _selectionNotifierCallback = selectionNotifierCallback;

            _subWindowLaunchNotificationCallback = subWindowLaunchNotificationCallback;
        }

        #endregion

        #region Public Methods

        public override async Task<Status> InitializeDataAsync()
        {
            // Starts as an unsuccessful error so that an exception thrown before CastNode returns
            // still yields a failure.
            var status = new Status(null, StatusType.Error, false);

            try
            {
                // The as cast yields null for a node of another type; CastNode then throws on
                // GetContent, and the catch below returns the error status.
                var layoutNode = UidNode as IUidLayout<IUidEditDisplayContent>;

                // Content reading runs on the thread pool, keeping the caller's thread free while
                // GetContent, GetLabel and GetHelp run.
                var getLayoutTask = Task.Run(() => CastNode(layoutNode));

                status = await getLayoutTask;

                if (status.IsSuccessful)
                {
                    // The command and the ReadyForSubscription state are set up only on success.
                    LaunchCommand = new CommonAsyncCommand(OnLaunchCommandExecute);
                    State = ItemState.ReadyForSubscription;
                }

                return status;
            }
           
            catch (Exception ex)
            {
                var logObject = new RendererLogEntry.ContainerLogEntry(Label, $"{this.GetType().Name} InitializeDataAsync failed.", System.Diagnostics.TraceEventType.Error);
                logObject.ExtendedProperties.Add("Exception", ex);
                Logger.Log(logObject);
                // Returns the last assigned status, which is the initial error whenever CastNode
                // throws.
                return status; 
            }
        }

        #endregion

        #region Private Methods

        private Status CastNode(IUidLayout<IUidEditDisplayContent> node)
        {
            Status status = null;

            lock (_lockObject)
            {
                SingleResult<IUidEditDisplayContent> getContentResult = node.GetContent();

                // All three checks must pass; a null result, a failed status or null data take the
                // else branch.
                if (getContentResult != null && getContentResult.Status.IsSuccessful && getContentResult.Data != null)
                {
                    IUidEditDisplayContent content = getContentResult.Data;

                    SingleResult<string> labelDataResult = content.GetLabel();
                    // ExtractData is given string.Empty as its default for both label and help.
                    Label = ExtractData(labelDataResult, string.Empty);

                    SingleResult<string> helpDataResult = content.GetHelp();
                    TooltipHelp = ExtractData(helpDataResult, string.Empty);

                    status = getContentResult.Status;
                }
                else
                {
                    State = ItemState.Stopped;

                    // Wraps the inner status as the single child, or a null child when the result
                    // itself was null.
                    status = new Status("Unsuccessful GetContent(...) result.", StatusType.Error, new List<Status>() { getContentResult == null ? null : getContentResult.Status }, false);
                }
            }

            return status;
        }

        private void OnLaunchCommandExecute(object arg)
        {
            try
            {
                if (_selectionNotifierCallback != null)
                {
                    // The selection callback fires before the subwindow callback, so the gallery
                    // is notified before UidNode is handed over.
                    _selectionNotifierCallback.OnLaunchCompleted();
                }

                if (_subWindowLaunchNotificationCallback != null)
                {
                    _subWindowLaunchNotificationCallback.Invoke(UidNode);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either callback are logged under the item's Label and not
                // rethrown, so a failing launch does not escape the command.
                var logObject = new RendererLogEntry.ContainerLogEntry(Label, $"{this.GetType().Name} Failed to launch the subwindow.", System.Diagnostics.TraceEventType.Error);
                logObject.ExtendedProperties.Add("Exception", ex);

                Logger.Log(logObject);
            }
        }

        #endregion
    }
}
