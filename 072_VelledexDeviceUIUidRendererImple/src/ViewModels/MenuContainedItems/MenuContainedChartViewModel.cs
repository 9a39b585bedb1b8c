/*
 * Builds a menu entry for a chart node: InitializeDataAsync fetches the node's chart content and
 * copies its label and help text into the item on a thread-pool thread. Only when that succeeds
 * does it create LaunchCommand and mark the item Ready. Running that command calls the selection
 * callback, then passes the node to the sub-window launch callback. Failures in both paths are
 * logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Command;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.MenuContainedItems
{
    public class MenuContainedChartViewModel : MenuContainedItemViewModel
    {
        private readonly IMenuItemCallback _selectionNotifierCallback;
        private readonly ISubWindowLaunchNotificationCallback _subWindowLaunchNotificationCallback;
        /// <summary>
        /// Guards GetContentStatus so that concurrent initialisations do not interleave their
        /// writes to Label, TooltipHelp and State.
        /// </summary>
        private readonly object _lockRenderLoad = new object();

        public MenuContainedChartViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback, IMenuItemCallback selectionNotifierCallback, ViewDataSource view) : base(uidItem, logger, hostActionNotificationService, view)
        {
            _subWindowLaunchNotificationCallback = subWindowLaunchNotificationCallback;
            _selectionNotifierCallback = selectionNotifierCallback;
        }

        public override async Task<Status> InitializeDataAsync()
        {
            // Returned unchanged if the cast or GetContent throws, so callers always receive an
            // unsuccessful status instead of an exception.
            Status initDataStatus = new Status(null, StatusType.Error, false);
            try
            {
                // The cast throws if the node is not a chart layout, and that lands in the catch
                // below; GetContent itself still runs on the calling thread.
                var getContentResult = ((IUidLayout<IUidChartContent>)UidNode).GetContent();
                initDataStatus = await Task.Run(() => GetContentStatus(getContentResult));

                // On failure LaunchCommand is not assigned here and State is not set to Ready.
                if (initDataStatus.IsSuccessful)
                {
                    LaunchCommand = new CommonAsyncCommand(LaunchSubMenu);
                    State = ItemState.Ready;
                }
            }
            catch (Exception e)
            {
                var containerLogEntry = new ContainerLogEntry(Label, $"{GetType().Name} {nameof(InitializeDataAsync)} failed.", TraceEventType.Error);
                containerLogEntry.ExtendedProperties.Add("Exception", e);
                Logger.Log(containerLogEntry);
            }

            return initDataStatus;
        }

        private Status GetContentStatus(SingleResult<IUidChartContent> getContentResult)
        {
            Status contentStatus;
            lock (_lockRenderLoad)
            {
                const string rootContextDescription = "Unsuccessful GetContent(...) result.";
                const StatusType statusType = StatusType.Error;

                // A null result, a failed status or null data all fall into the error branch.
                if (!(getContentResult is null) && getContentResult.Status.IsSuccessful && !(getContentResult.Data is null))
                {
                    var content = getContentResult.Data;

                    var labelResult = content.GetLabel();
                    Label = ExtractData(labelResult, string.Empty);
                    var helpResult = content.GetHelp();
                    TooltipHelp = ExtractData(helpResult, string.Empty);

                    contentStatus = getContentResult.Status;
                }
                else
                {
                    State = ItemState.Error;
                    List<Status> statuses = new List<Status>();
                    // When the result itself is null, this adds a null entry, so the inner status
                    // list still has exactly one element.
                    statuses.Add(getContentResult?.Status);
                    contentStatus = new Status(rootContextDescription, statusType, statuses, false);
                }
            }

            return contentStatus;
        }

        private void LaunchSubMenu(object obj)
        {
            try
            {
                // The selection callback runs first; if it throws, the sub-window is never
                // launched and only the log entry records it.
                if (_selectionNotifierCallback != null)
                {
                    _selectionNotifierCallback.OnLaunchCompleted();
                }

                // The node is handed over as-is; a missing callback means nothing is launched.
                _subWindowLaunchNotificationCallback?.Invoke(UidNode);
            }
            catch (Exception e)
            {
                var containerLogEntry = new ContainerLogEntry(Label, $"{GetType().Name} Failed to launch the subwindow.", TraceEventType.Error);
                containerLogEntry.ExtendedProperties.Add("Exception", e);
                Logger.Log(containerLogEntry);
            }
        }
    }
}
