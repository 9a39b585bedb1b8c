using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.EventFacilitator
{
    /// <summary>
    /// The thread a subscriber's action runs on when a payload is published.
    /// </summary>
    public enum ThreadMode
    {
        /// <summary>On the publishing thread, before Publish returns.</summary>
        Current,
    }

    /// <summary>
    /// Publish and subscribe for payloads of one type: each published payload goes to every
    /// subscriber whose filter accepts it.
    /// </summary>
    /// <typeparam name="TPayload">The payload type.</typeparam>
    public class EventChannel<TPayload>
    {
        private readonly Dictionary<SubscriptionToken, Tuple<Action<TPayload>, Predicate<TPayload>>> subscriptions =
            new Dictionary<SubscriptionToken, Tuple<Action<TPayload>, Predicate<TPayload>>>();

        /// <summary>
        /// Adds a subscriber. Subscribers are held by strong references, as the facilitator asks.
        /// </summary>
        /// <param name="action">Runs for each accepted payload.</param>
        /// <param name="threadMode">The thread the action runs on.</param>
        /// <param name="keepSubscriberReferenceAlive">Whether the channel keeps the subscriber alive.</param>
        /// <param name="filter">Decides which payloads reach the action; null accepts all.</param>
        /// <returns>The token that unsubscribes; disposing it unsubscribes too.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadMode threadMode, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var token = new SubscriptionToken(t => Unsubscribe(t));
            lock (subscriptions)
            {
                subscriptions.Add(token, Tuple.Create(action, filter));
            }

            return token;
        }

        /// <summary>
        /// Removes the subscriber of the token.
        /// </summary>
        /// <returns>The number of subscribers left.</returns>
        public int Unsubscribe(SubscriptionToken subscriptionToken)
        {
            lock (subscriptions)
            {
                if (subscriptionToken != null)
                {
                    subscriptions.Remove(subscriptionToken);
                }

                return subscriptions.Count;
            }
        }

        /// <summary>
        /// Hands the payload to every subscriber whose filter accepts it, on the calling thread.
        /// </summary>
        public void Publish(TPayload payload)
        {
            List<Tuple<Action<TPayload>, Predicate<TPayload>>> receivers;
            lock (subscriptions)
            {
                receivers = subscriptions.Values.ToList();
            }

            foreach (var receiver in receivers)
            {
                if (receiver.Item2 == null || receiver.Item2(payload))
                {
                    receiver.Item1(payload);
                }
            }
        }
    }
}
