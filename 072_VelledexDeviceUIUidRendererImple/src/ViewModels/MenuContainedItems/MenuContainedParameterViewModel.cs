/*
 * Turns a parameter node into a menu entry that can open a sub-window. InitializeDataAsync runs
 * the label lookup on a worker thread. Only a successful lookup gives the item its launch command
 * and the Enabled state. A failed lookup marks the item Removed and returns an error status.
 * Launching the entry first notifies the menu callback, then asks the sub-window callback to open
 * for the node; either callback may be missing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using SU = Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.MenuContainedItems
{
    public class MenuContainedParameterViewModel : MenuContainedItemViewModel
    {
        /// <summary>
        /// Both callbacks are optional, and LaunchSubWindow skips whichever one is null.
        /// </summary>
        private readonly Interfaces.IMenuItemCallback _selectorNotifierCallback;
        private readonly Interfaces.ISubWindowLaunchNotificationCallback _subWindowLaunchNotificationCallback;
        /// <summary>
        /// Serializes Initialize calls on this instance, so two initializations cannot interleave
        /// their Label and State writes.
        /// </summary>
        private readonly Object _lockObj = new Object();

        public MenuContainedParameterViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback, IMenuItemCallback selectionNotifierCallback, ViewDataSource view = ViewDataSource.LocalDevice)
            : base(uidItem, logger, hostActionNotificationService, view)
        {
            _subWindowLaunchNotificationCallback = subWindowLaunchNotificationCallback;
            _selectorNotifierCallback = selectionNotifierCallback;
        }

        public async override Task<Status> InitializeDataAsync()
        {
               // If Init throws, this default Status is what the caller gets back, and the
               // exception is only logged.
               Status status = new Status();

            try
            {
                // Init runs on the thread pool, so Label and State are set off the calling thread.
                status = await Task.Run<Status>(Init);

                if (status.IsSuccessful)
                {
                    // The command is created only after a successful initialization. A failed or
                    // thrown initialization does not assign LaunchCommand here.
                    LaunchCommand = new SU.CommonAsyncCommand(LaunchSubWindow);
                    State = ItemState.Enabled;
                }
            }
            catch (Exception ex)
            {
                var logEntry = new ContainerLogEntry(Label, $"{GetType().Name} InitializeDataAsync failed.", System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                Logger.Log(logEntry);
            }
            return status;
        }

        private Status Initialize(IUidBase uid)
        {
            var result = new Status();
            lock (_lockObj)
            {

                // This is a direct cast, so a node that is not IUidParameter throws
                // InvalidCastException, which InitializeDataAsync catches and logs.
                SingleResult<AttributeValue> status = ((IUidParameter)uid).GetAttribute("Label");
                if (status != null && ((StatusResult)status).Status.IsSuccessful)
                {
                    // A successful lookup that holds a null value still counts as success and gets
                    // a placeholder label.
                    if (status.Data.Value == null)
                    {
                        Label = "No Label Defined";
                    }
                    else
                    {
                        Label = status.Data.Value.ToString();
                    }
                    result = ((StatusResult)status).Status;
                }
                else
                {
                    // A null or failed result removes the item. The inner list holds the lookup's
                    // status, or a single null entry when no result came back.
                    State = ItemState.Removed;
                    var innerStatuses = new List<Status>()
                    {
                    status == null ? null : ((StatusResult)status).Status
                   };
                    result = new Status("Unsuccessful GetContent(...) result.", StatusType.Error, innerStatuses, false);
                }
            }
            return result;
        }


        private void LaunchSubWindow(object parameter)
        {
            try
            {
                if (_selectorNotifierCallback != null)
                {
                    // The menu callback is told first. If it throws, the sub-window callback is
                    // not invoked and the exception is only logged.
                    _selectorNotifierCallback.OnLaunchCompleted();
                }

                if(_subWindowLaunchNotificationCallback!=null)
                {
                    _subWindowLaunchNotificationCallback.Invoke(UidNode);
                }
            }
            catch(Exception ex)
            {
                var logEntry = new ContainerLogEntry(Label, $"{GetType().Name} Failed to launch the subwindow.", System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                Logger.Log(logEntry);
            }
        }

        private Status Init()
        {
            return Initialize(UidNode);
        }


    }
}
