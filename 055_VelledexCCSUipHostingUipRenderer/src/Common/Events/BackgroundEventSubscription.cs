using System;
using System.Threading;

namespace Velledex.CCS.UipHosting.UipRenderer.Common.Events
{

    /// <summary>
    /// Runs each subscriber's action on a thread-pool thread instead of the publishing thread.
    /// </summary>
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="BackgroundEventSubscription{TPayload}"/>.
        /// </summary>
        /// <param name="actionReference">A <see cref="IDelegateReference"/> to the delegate that will execute when the event is published.</param>
        /// <param name="filterReference">A <see cref="IDelegateReference"/> to the delegate that filters the event before launching the execution thread, when the event is published.</param>
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference)
        { }

        /// <summary>
        /// When executed, this invokes the handlers in a background thread.
        /// </summary>
        /// <param name="action">The <see cref="System.Action{T}"/> to be invoked.</param>
        /// <param name="argument">The action argument.</param>
        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // This returns before the action runs, so the publisher cannot see the action's
            // exceptions. Actions on separate threads have no guaranteed order.
            ThreadPool.QueueUserWorkItem(delegate { action(argument); });
        }
    }
}
