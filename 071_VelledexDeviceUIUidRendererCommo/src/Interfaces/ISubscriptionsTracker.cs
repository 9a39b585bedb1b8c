using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Track subscription information, so the subscriptions can cleaned up later
    /// </summary>
    public interface ISubscriptionsTracker
    {
        /// <summary>
        /// Records a subscription so it can be cleaned up later.
        /// </summary>
        void Add(TrackedSubscriptionItem item);
        void Remove(SubscriptionId id);
        /// <summary>
        /// Ids of all subscriptions still tracked, for later cleanup.
        /// </summary>
        IEnumerable<SubscriptionId> SubscriptionIds();
    }
}
