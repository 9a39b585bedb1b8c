using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    /// <summary>
    /// How the source runs its init, refresh and exit actions through the host, and the states
    /// from which it unsubscribes.
    /// </summary>
    public partial class SourceViewModel
    {
        /// <summary>The states of a subscribed (or subscribing) source, the ones it unsubscribes from.</summary>
        private static readonly Dictionary<ItemState, string> UnsubScription = new Dictionary<ItemState, string>
        {
            { ItemState.Subscribing, nameof(ItemState.Subscribing) },
            { ItemState.Ready, nameof(ItemState.Ready) },
        };

        /// <summary>
        /// Hands the actions to the host's action service, named after the source (or the chart)
        /// and the kind of action, and waits until they ran. No actions: success at once.
        /// </summary>
        private async Task<Status> InvokeActionsAsync(IEnumerable<IUidAction> uidActions, string actionType, string chartLabel)
        {
            var actions = uidActions?.Where(action => action != null).ToList() ?? new List<IUidAction>();
            if (actions.Count == 0)
            {
                return new Status(null, StatusType.Success, true);
            }

            var specifier = new ClientInvokeActionSpecifier(GetActionDisplayName(actions[0], actionType, chartLabel), actions, this, RendererBehavior);
            var done = new TaskCompletionSource<bool>();
            var asyncResult = HostActionNotificationService.BeginInvokeActions(specifier, ar => done.TrySetResult(true), null);
            await done.Task.ConfigureAwait(false);
            return HostActionNotificationService.EndInvokeActions(asyncResult) ?? new Status(null, StatusType.Failure, false);
        }
    }
}
