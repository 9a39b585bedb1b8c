/*
 * Identifies the subscription to cancel, together with the call context; the private setters keep
 * both fixed after construction.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Subscription.Interfaces;
using System;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class UnsubscribeSpecifier : ISpecifier
    {
        public SubscriptionId SubscriptionId { get; private set; }

        public Velledex.CCS.Common.Contexts.CallContext Context { get; private set; }
                
        public UnsubscribeSpecifier(SubscriptionId subscriptionId, CallContext context)
        {
            // A null ID throws ArgumentException before any property is set, while the context is
            // stored without any check.
            if (subscriptionId == null)
                throw new ArgumentException(string.Format("Subscription ID is null"));
            
            this.SubscriptionId = subscriptionId;
            this.Context = context;
           
        }
    }
}
