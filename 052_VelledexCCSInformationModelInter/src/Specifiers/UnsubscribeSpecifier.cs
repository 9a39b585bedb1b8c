using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Specifier used for the unsubscribe operation.
    /// </summary>
    public class UnsubscribeSpecifier : ISystemIdSpecifier
    {
        /// <summary>
        /// ID of the owning SAL
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// Subscription ID to unsubscribe from.
        /// </summary>
        public SubscriptionId SubscriptionId { get; private set; }

        /// <summary>
        /// Call context detailing origin of the request.
        /// </summary>
        public CallContext CallContext { get; private set; }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="subscriptionId">Subscription ID to unsubscribe from.</param>
        /// <param name="callContext">Call context detailing origin of the request.</param>
        /// <param name="systemId">ID of the owning SAL.</param>
        public UnsubscribeSpecifier(SubscriptionId subscriptionId, CallContext callContext, SystemId systemId)
        {
            // Null is reported as ArgumentException rather than ArgumentNullException, so handlers
            // catching only the latter will miss this case.
            if (subscriptionId == null) throw new ArgumentException($"Subscription ID is null");

            if (callContext == null) throw new ArgumentNullException(nameof(callContext), "CallContext is null");

            // The system ID is not validated and may be its default value; only the subscription
            // ID and call context are required.
            SubscriptionId = subscriptionId;
            CallContext = callContext;
            Id = systemId;
        }
    }
}
