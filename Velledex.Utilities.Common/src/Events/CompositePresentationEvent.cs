using System;
using System.Threading;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.Utilities.Common.Events
{
    /// <summary>
    /// A publish/subscribe event carrying a payload of type TPayload. Subscribers choose the thread
    /// their action runs on, whether the event keeps them alive, and a filter on the payload.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Subscribes on the publisher thread, holding the subscriber weakly, with no filter.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        /// <summary>
        /// Subscribes the action. With keepSubscriberReferenceAlive false the action's target is
        /// held weakly and the subscription ends when the target is collected. A UIThread
        /// subscription runs on the thread whose dispatcher was current when it subscribed (the
        /// WPF application's when that thread has none).
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
            IDelegateReference filterReference = filter == null
                ? new DelegateReference(new Predicate<TPayload>(AcceptAll), true)
                : new DelegateReference(filter, keepSubscriberReferenceAlive);

            EventSubscription<TPayload> subscription;
            switch (threadOption)
            {
                case ThreadOption.UIThread:
                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, CurrentUIDispatcher());
                    break;
                case ThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;
                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
            }

            return InternalSubscribe(subscription);
        }

        /// <summary>
        /// Hands the payload to every subscription whose filter accepts it.
        /// </summary>
        public virtual void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }

        private static bool AcceptAll(TPayload payload)
        {
            return true;
        }

        private static IDispatcherFacade CurrentUIDispatcher()
        {
            SynchronizationContext context = SynchronizationContext.Current;
            return context != null ? new SynchronizationContextDispatcher(context) : new ApplicationDispatcher();
        }
    }
}
