/*
 * Mutable holder for a publish outcome: a Status, a SubscriptionId and a PublishState typed only
 * as object.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class PublishResult
    {
        public Status Status { get; set; }
        public SubscriptionId SubscriptionId { get; set; }
        public object PublishState { get; set; }
    }
}
