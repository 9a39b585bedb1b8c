/*
 * Mutable pair of an unsubscribe Status and a SubscriptionId, both filled in through property
 * setters.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class UnsubscribeResult
    {
        public Status Status { get; set; }
        public SubscriptionId SubscriptionId { get; set; }
    }
}
