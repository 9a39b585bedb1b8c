using System;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.Utilities.Common.Events
{
    /// <summary>
    /// One subscription held by an event.
    /// </summary>
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// The action to run with the published arguments, or null once the subscriber is gone.
        /// </summary>
        Action<object[]> GetExecutionStrategy();
    }
}
