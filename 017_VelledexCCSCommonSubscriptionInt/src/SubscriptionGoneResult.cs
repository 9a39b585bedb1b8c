/*
 * Describes an ended subscription; unlike PublishResult it has no constructor or separate system
 * id.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.Subscription.Interfaces
{
    public class SubscriptionGoneResult
    {
        public Status.Status Status { get; set; }

        public string AttributeName { get; set; }

        public SubscriptionId SubscriptionId { get; set; }

        public object PublishState { get; set; }
    }
}
