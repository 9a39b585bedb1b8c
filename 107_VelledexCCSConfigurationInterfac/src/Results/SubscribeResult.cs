/*
 * Mutable pair of a subscribe Status and a SubscriptionId, both filled in through property
 * setters.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class SubscribeResult
    {
        public Status Status { get; set; }
        public SubscriptionId SubscriptionId { get; set; }
    }
}
