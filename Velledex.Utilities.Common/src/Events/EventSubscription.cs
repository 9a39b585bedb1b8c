using System;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.Utilities.Common.Events
{
    /// <summary>
    /// A subscription that runs its action on the publishing thread when its filter accepts the
    /// payload.
    /// </summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference actionReference;
        private readonly IDelegateReference filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            this.actionReference = actionReference ?? throw new ArgumentNullException(nameof(actionReference));
            this.filterReference = filterReference ?? throw new ArgumentNullException(nameof(filterReference));
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// The action to run with the published arguments; null when the action or the filter is
        /// gone, which ends the subscription.
        /// </summary>
        public virtual Action<object[]> GetExecutionStrategy()
        {
            var action = (Action<TPayload>)actionReference.Target;
            var filter = (Predicate<TPayload>)filterReference.Target;
            if (action == null || filter == null)
            {
                return null;
            }

            return arguments =>
            {
                TPayload payload = default(TPayload);
                if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                {
                    payload = (TPayload)arguments[0];
                }

                if (filter(payload))
                {
                    InvokeAction(action, payload);
                }
            };
        }

        /// <summary>
        /// Runs the action; here on the calling thread.
        /// </summary>
        public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            action(argument);
        }
    }

    /// <summary>
    /// A subscription whose action runs on a thread-pool thread.
    /// </summary>
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference)
        {
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(_ => action(argument));
        }
    }

    /// <summary>
    /// A subscription whose action is queued to the UI thread through a dispatcher.
    /// </summary>
    public class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        private readonly IDispatcherFacade dispatcher;

        public DispatcherEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, IDispatcherFacade dispatcher)
            : base(actionReference, filterReference)
        {
            this.dispatcher = dispatcher;
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            dispatcher.BeginInvoke(action, argument);
        }
    }
}
