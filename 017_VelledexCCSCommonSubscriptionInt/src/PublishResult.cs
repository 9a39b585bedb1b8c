/*
 * Carries one published attribute value along with its system, status, subscription and
 * caller-supplied state. The constructor sets every property once, though each one stays writable
 * afterward.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.Subscription.Interfaces
{
    public class PublishResult
    {
        /// <summary>
        /// Stores each argument as given, with no null or consistency checks.
        /// </summary>
        public PublishResult(SystemId id, Status.Status status, string attributeName, object attributeValue, SubscriptionId subscriptionId, object publishState)
        {
            Id = id;
            Status = status;
            AttributeName = attributeName;
            AttributeValue = attributeValue;
            SubscriptionId = subscriptionId;
            PublishState = publishState;
        }

        public SystemId Id { get; set; }    // The ID of the System whose attribute is being published.

        public Status.Status Status { get; set; }

        public string AttributeName { get; set; }

        public object AttributeValue { get; set; }

        public SubscriptionId SubscriptionId { get; set; }

        /// <summary>
        /// Typed as object and never read here, so any value passes through exactly as set.
        /// </summary>
        public object PublishState { get; set; }
    }
}
