/*
 * A state machine transition made of an item handler, an error handler and the state to move to,
 * all three required at construction. Dispose only drops these three references and disposes
 * nothing itself. StateBase<T> disposes the next state before calling Dispose here, because
 * calling it first would leave that state undisposed.
 */
using System;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine
{
    public class StateTransition<T> : IStateTransition<T>
    {
        /// <summary>
        /// The setters are public and unchecked, so the constructor's non-null guarantee holds only
        /// until a caller reassigns them.
        /// </summary>
        public Action<T, IContext> HandleNextItem { get; set; }
        public Action<Exception, IContext> HandleError { get; set; }
        public IState NextState { get; set; }

        public StateTransition(Action<T, IContext> nextItemHandler, Action<Exception, IContext> errorHandler, IState nextState)
        {
            if (nextItemHandler == null)
                throw new ArgumentNullException("nextItemHandler");

            if (errorHandler == null)
                throw new ArgumentNullException("errorHandler");

            if (nextState == null)
                throw new ArgumentNullException("nextState");

            this.HandleNextItem = nextItemHandler;
            this.HandleError = errorHandler;
            this.NextState = nextState;
        }

        public virtual void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // Each reference is set to null, so a second Dispose call changes nothing.
            if (disposing)
            {
                if (this.NextState != null)
                {
                    this.NextState = null;
                }

                if (this.HandleNextItem != null)
                {
                    this.HandleNextItem = null;
                }

                if (this.HandleError != null)
                {
                    this.HandleError = null;
                }
            }
        }
    }
}
