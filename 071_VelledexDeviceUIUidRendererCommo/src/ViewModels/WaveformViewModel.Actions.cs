using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Runs the waveform's init, refresh and exit actions through the host.
    /// </summary>
    public abstract partial class WaveformViewModel
    {
        /// <summary>
        /// Hands the actions to the host and waits for them. With no actions (or no host service)
        /// the outcome is success. The actions are named after the waveform (or the graph) and the
        /// kind of action.
        /// </summary>
        private async Task<Status> PerformOperationsAsync(IEnumerable<IUidAction> actions, string actionType, string graphLabel)
        {
            var actionList = actions?.Where(action => action != null).Cast<IActionBase>().ToList() ?? new List<IActionBase>();
            if (actionList.Count == 0 || HostActionNotificationService == null)
            {
                return new Status(null, StatusType.Success, true);
            }

            string name = !string.IsNullOrEmpty(Label) ? $"{Label} - {actionType}" : !string.IsNullOrEmpty(graphLabel) ? $"{graphLabel} - {actionType}" : actionType;
            try
            {
                var specifier = new ClientInvokeActionSpecifier(name, actionList, this as IActionStateNotification ?? new NoActionStateNotification(), RendererBehavior);
                var done = new TaskCompletionSource<IAsyncResult>();
                HostActionNotificationService.BeginInvokeActions(specifier, ar => done.TrySetResult(ar), null);
                IAsyncResult result = await done.Task.ConfigureAwait(false);
                return HostActionNotificationService.EndInvokeActions(result) ?? new Status(null, StatusType.Failure, false);
            }
            catch (Exception exception)
            {
                var logEntry = new WaveformLogEntry($"Running the {actionType} of {name} failed", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
                return new Status(exception.Message, StatusType.Failure, false);
            }
        }

        /// <summary>Takes no action-state updates (for a waveform view model that does not follow them).</summary>
        private sealed class NoActionStateNotification : IActionStateNotification
        {
            public void UpdateState(Velledex.CCS.Common.Actions.ActionId actionId, Velledex.CCS.Common.Actions.ActionStateEnum actionState, Velledex.CCS.Common.Actions.ActionTypeEnum actionType, object clientState)
            {
            }
        }
    }
}
