/*
 * Abstract base for subscriptions that carry no item reference or workspace handle, holding the
 * publish interval, callback, caller state and context that derived specifiers pass up.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public abstract class SubscribeNonDdSpecifier : ISpecifier
    {
        public uint Interval { get; private set; }
        public IConfigurationPublishing PublishCallback { get; private set; }
        public object PublishState { get; private set; }
        public CallContext Context { get; private set; }

        protected SubscribeNonDdSpecifier(uint interval, IConfigurationPublishing publishCallback, object publishState, CallContext context)
        {
            // A null callback fails with ArgumentException before anything is stored; interval,
            // state and context are not checked, so a zero interval or null state passes.
            if (publishCallback == null)
            {
                throw new ArgumentException("Publish callback is null");
            }

            Interval = interval;
            PublishCallback = publishCallback;
            PublishState = publishState;
            Context = context;
        }
    }
}
