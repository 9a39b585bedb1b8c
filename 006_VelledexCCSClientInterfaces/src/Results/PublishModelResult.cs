using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// Base type for publish results; every property has a public setter and none is validated.
    /// </summary>
    public class PublishModelResult
    {
        /// <summary>
        /// Status associated with the publish.
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        /// Subscription Identifier associated with the publish. This must match
        /// <see cref="IModelBase.GetSubscription().GetSubscriptionId()"/>.
        /// </summary>
        public SubscriptionId SubscriptionId { get; set; }

        /// <summary>
        /// Untyped and unvalidated; it may be null.
        /// </summary>
        public object PublishState { get; set; }
    }
}
