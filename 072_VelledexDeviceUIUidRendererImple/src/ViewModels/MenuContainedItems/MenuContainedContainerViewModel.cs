/*
 * Builds a menu entry for a container node. The constructor stores the two callbacks and, when the
 * node offers a layout summary, reads its node id and visibility. InitializeDataAsync reads the
 * layout content on a worker thread under a lock and fills Label and TooltipHelp. Only when that
 * read succeeds does it create the launch command and mark the item active. Running the command
 * calls Run, which tells the selection callback the launch completed and then hands the node to
 * the sub-window launch callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Command;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.MenuContainedItems
{
    public class MenuContainedContainerViewModel : MenuContainedItemViewModel
    {
        #region Fields

        protected IMenuItemCallback SelectionNotifierCallback { get; set; }

        protected ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback { get; set; }

        protected NodeId NodeId { get; set; }

        protected IUidContent Content { get; set; }

        private readonly object _lockObj = new object();
        #endregion

        #region CTOR/Initialization

        /// <summary>
        ///     Initializes an instance of module menu item.
        /// </summary>
        /// <param name="uidItem"></param>
        /// <param name="logger"></param>
        /// <param name="hostActionNotificationService"></param> 
        /// <param name="subWindowLaunchNotificationCallback"></param>
        /// <param name="selectionNotifierCallback"></param> 
        /// <param name="view"></param>
        public MenuContainedContainerViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, 
            ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback, 
            IMenuItemCallback selectionNotifierCallback, ViewDataSource view)
            : base(uidItem, logger, hostActionNotificationService, view)
        {
            // Only the sub-window callback is required here; a null selection callback is accepted
            // and is skipped in Run.
            if (subWindowLaunchNotificationCallback == null)
                throw new ArgumentNullException("subWindowLaunchNotificationCallback");

            SubWindowLaunchNotificationCallback = subWindowLaunchNotificationCallback;
            SelectionNotifierCallback = selectionNotifierCallback;

            // initalize data
            var layoutSummary = UidNode as IUidLayoutSummary;
            // When the node is not a layout summary, NodeId and Visibility are not set here;
            // otherwise true is passed to ExtractData as the default for visibility.
            if (layoutSummary != null)
            {
                NodeId = layoutSummary.GetNodeId();
                SingleResult<bool> visibility = layoutSummary.GetVisibility();

                Visibility = ExtractData(visibility, true);
            }

        }
        
        #endregion


        public override async Task<Status> InitializeDataAsync()
        {
            // Starts as Bad, so an exception thrown before ReadContentFromUidLayout returns yields
            // a failed status from the catch path.
            Status status = new Status(null, StatusType.Bad);
            IUidLayout<IUidLayoutContent> uidLayout;

            try
            {
                uidLayout = UidNode as IUidLayout<IUidLayoutContent>;
                // If the node is not an IUidLayout, the cast gives null and GetContent throws on
                // the worker thread; await rethrows that exception here, where the catch logs it.
                status = await Task.Run(() => ReadContentFromUidLayout(uidLayout));

                if (!status.IsSuccessful)
                    return status;

                // The command and the Active state are set only after the content loaded; a failed
                // status returns before either is assigned.
                LaunchCommand = new CommonAsyncCommand(Run);

                State = ItemState.Active;
            }
            catch (Exception exp)
            {
                var logEntry = new RendererLogEntry.ContainerLogEntry(Label, $"{GetType().Name} InitializeDataAsync failed.", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exp);
                Logger.Log(logEntry);
            }

            return status;
        }


        private Status ReadContentFromUidLayout(IUidLayout<IUidLayoutContent> uidLayout)
        {
            Status retVal;
            // The lock serialises concurrent reads, so two calls never read content and write
            // State, Label and TooltipHelp at the same time.
            lock (_lockObj)
            {
                var result = uidLayout.GetContent();
                if (result == null || !result.Status.IsSuccessful || result.Data == null)
                {
                    State = ItemState.Error;

                    var errorMessage = "Unsuccessful GetContent(...) result.";
                    var errorStatusType = StatusType.Bad;
                    var children = new List<Status>();
                    // The child status is the one GetContent reported, or null when GetContent
                    // returned nothing, so a caller can see the underlying cause.
                    children.Add(result != null ? result.Status : null);

                    retVal = new Status(errorMessage, errorStatusType, children, false);
                }
                else
                {
                    IUidLayoutContent data = result.Data;
                    SingleResult<string> label = data.GetLabel();
                    Label = ExtractData(label, string.Empty);

                    SingleResult<string> help = data.GetHelp();
                    TooltipHelp = ExtractData(help, string.Empty);

                    // On success the method returns the status GetContent reported rather than
                    // building a new one.
                    retVal = result.Status;
                }
            }

            return retVal;
        }

        /// <summary>
        ///     Notifies the selection callback and calls the subwindow launch callback method, if they are set.
        /// </summary>
        /// <param name="argument" />
        private void Run(object argument)
        {
            try
            {
                // Selection is reported before the sub-window launch. An exception from the first
                // callback skips the second, and the catch logs it with the item's Label.
                if (SelectionNotifierCallback != null)
                    SelectionNotifierCallback.OnLaunchCompleted();

                if (SubWindowLaunchNotificationCallback != null)
                    SubWindowLaunchNotificationCallback.Invoke(UidNode);
            }
            catch (Exception exp)
            {
                var logEntry = new RendererLogEntry.ContainerLogEntry(Label, $"{GetType().Name} Cannot launch Subwindow, Null SubWindowLaunchNotificationCallback.", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exp);
                Logger.Log(logEntry);
            }
        }
    }
}
