/*
 * Loads the display label of an image menu item from its node's "Label" attribute and enables the
 * item when that works. InitializeDataAsync runs the parameterless Load on a background thread,
 * which forwards UidNode to Load(IUidBase). Only after a successful load does it create the launch
 * command and set the state to Enabled. Invoking the command tells the selection callback and then
 * the sub-window callback, logging any exception instead of rethrowing.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Command;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.Utilities.Common;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.MenuContainedItems
{
    public class MenuContainedImageViewModel : MenuContainedItemViewModel
    {
        private readonly IMenuItemCallback selectionNotifierCallback;
        private readonly ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback;

        private readonly object loadLock = new object();

        public MenuContainedImageViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback,
            IMenuItemCallback selectionNotifierCallback,ViewDataSource view) : base(uidItem, logger, hostActionNotificationService,view)
        {
            this.subWindowLaunchNotificationCallback = subWindowLaunchNotificationCallback;
            this.selectionNotifierCallback = selectionNotifierCallback;
        }

        public override async Task<Velledex.CCS.Common.Status.Status> InitializeDataAsync()
        {
            // This failed status is what gets returned if Task.Run or Load throws, because the
            // assignment below never completes.
            var status = new Velledex.CCS.Common.Status.Status(null, Velledex.CCS.Common.Status.StatusType.Failed, false);

            try
            {
                // Load runs on a thread-pool thread, so the Label and State assignments inside it
                // happen off the caller's thread.
                status = await Task.Run(() => Load());

                // On failure neither the launch command nor the Enabled state is set here.
                if (status.IsSuccessful)
                {
                    LaunchCommand = new CommonAsyncCommand(LaunchInvoked);
                    State = ItemState.Enabled;
                }

                return status;
            }
            catch (Exception e)
            {
                var logEntry = new ContainerLogEntry(Label, String.Concat(GetType().Name, " InitializeDataAsync failed."), TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                Logger.Log(logEntry);

                return status;
            }
        }

        /// <summary>
        /// The cast throws if the node is not an IUidImage, and InitializeDataAsync's catch logs
        /// that exception.
        /// </summary>
        private Velledex.CCS.Common.Status.Status Load(IUidBase uidContent)
        {
            Velledex.CCS.Common.Status.Status result;

            // The lock serializes concurrent loads, so two reads cannot interleave their Label and
            // State updates.
            lock (loadLock)
            {
                var content = ((IUidImage)uidContent).GetAttribute("Label");

                if (content == null || !content.Status.IsSuccessful)
                {
                    State = ItemState.DisableVisible;
                    // When content itself is null, this list holds a single null entry.
                    var childStatusItems = new List<Velledex.CCS.Common.Status.Status>
                    {
                        content?.Status
                    };

                    result = new Velledex.CCS.Common.Status.Status("Unsuccessful GetContent(...) result.", Velledex.CCS.Common.Status.StatusType.Failed, childStatusItems, false);
                }
                else
                {
                    // A successful read with no value falls back to the label "Image".
                    if (content.Data.Value == null)
                    {
                        Label = "Image";
                    }
                    else 
                    {
                        Label = content.Data.Value.ToString();
                    }

                    // On success the attribute's own status is passed through unchanged.
                    result = content.Status;
                }
            }

            return result;
        }

        private void LaunchInvoked(object obj)
        {
            try
            {
                // The selection callback runs first, so if it throws, the sub-window is not
                // launched and the error is only logged.
                selectionNotifierCallback?.OnLaunchCompleted();

                if (subWindowLaunchNotificationCallback != null)
                {
                    subWindowLaunchNotificationCallback.Invoke(UidNode);
                }
            }
            catch (Exception e)
            {
                var logEntry = new ContainerLogEntry(Label, String.Concat(GetType().Name, " Failed to launch the subwindow."), TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                Logger.Log(logEntry);
            }

        }

        /// <summary>
        /// This overload lets Task.Run call Load without arguments by binding it to the current
        /// UidNode.
        /// </summary>
        private Velledex.CCS.Common.Status.Status Load()
        {
            return Load(UidNode);
        }
    }

}
