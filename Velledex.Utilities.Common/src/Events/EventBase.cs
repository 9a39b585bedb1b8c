using System;
using System.Collections.Generic;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.Utilities.Common.Events
{
    /// <summary>
    /// Base of the publish/subscribe events: keeps the subscriptions and runs them on publish.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();

        /// <summary>
        /// Adds the subscription under a new token and returns the token.
        /// </summary>
        protected SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            eventSubscription.SubscriptionToken = new SubscriptionToken();
            lock (subscriptions)
            {
                subscriptions.Add(eventSubscription);
            }

            return eventSubscription.SubscriptionToken;
        }

        /// <summary>
        /// Runs every live subscription with the arguments, the newest first. Subscriptions whose
        /// subscriber has been collected are dropped. The actions run outside the lock, so an
        /// action may subscribe or unsubscribe.
        /// </summary>
        protected void InternalPublish(params object[] arguments)
        {
            var strategies = new List<Action<object[]>>();
            lock (subscriptions)
            {
                for (int i = subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<object[]> strategy = subscriptions[i].GetExecutionStrategy();
                    if (strategy == null)
                    {
                        subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        strategies.Add(strategy);
                    }
                }
            }

            foreach (Action<object[]> strategy in strategies)
            {
                strategy(arguments);
            }
        }

        /// <summary>
        /// Removes the subscription the token stands for; an unknown token changes nothing.
        /// </summary>
        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.SubscriptionToken == token);
            }
        }
    }
}
