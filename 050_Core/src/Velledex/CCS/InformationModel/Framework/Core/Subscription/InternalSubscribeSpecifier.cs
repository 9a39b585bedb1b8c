using System;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

namespace Velledex.CCS.InformationModel.Framework.Core.Subscription
{
    /// <summary>
    /// Internal copy of a subscription request. The constructor reads the attribute name, interval,
    /// publish callback and state, call context and id from a SubscribeSpecifier once, so later
    /// changes to that specifier's properties are not seen here.
    /// </summary>
    public class InternalSubscribeSpecifier
    {
        public InternalSubscribeSpecifier(SubscribeSpecifier ss)
        {
            AttributeName = ss.AttributeName;
            Interval = ss.Interval;
            PublishCallback = ss.PublishCallback;
            PublishState = ss.PublishState;
            CallContext = ss.CallContext;
            Id = ss.Id;
        }

        public String AttributeName { get; private set; }
        public UInt32 Interval { get; private set; }
        public IPublishing<PublishResult, SubscriptionGoneResult> PublishCallback { get; private set; }
        public Object PublishState { get; private set; }
        public CallContext CallContext { get; private set; }
        /// <summary>
        /// Only Id has a public setter, so it can be reassigned after construction; the other
        /// values stay as the constructor set them.
        /// </summary>
        public SystemId Id { get; set; }
    }
}
