using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// This class is the SubscribeToModelGone service request response.
    /// </summary>
    public class SubscribeToModelGoneResult
    {
        #region public members
        /// <summary>
        /// The Status class contains the following attributes:
        /// 1. InnerStatuses - One or more InnerStatus objects to indicate the most inner layer status.
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        ///  the SubscriptionId class has the following attributes:
        ///  1. Guid - for Subscription Guid.
        ///  2. Id - Subscription ID value.
        ///  3. UintId - uint Id value
        /// </summary>
        public SubscriptionId SubscriptionId { get; set; }

        /// <summary>
        /// Publish State object for the subscription token
        /// </summary>
        public object PublishState { get; set; }

        #endregion
    }
}
