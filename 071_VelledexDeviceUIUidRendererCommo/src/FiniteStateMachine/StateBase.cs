/*
 * Base class for states of a finite state machine that maps each CellAnalyzerFsmEventsEnum event
 * to a transition handling items of type T. Each state needs a name, a logger and a layout rule,
 * and it owns its transitions. Disposing a state disposes each transition and each StateBase<T>
 * state that a transition leads to, so disposing the start state tears down every such state
 * reachable from it.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using System;
using System.Linq;
using System.Collections.Generic;

using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine
{
    public abstract class StateBase<T>:IState
    {
        /// <summary>
        /// Holds at most one transition per event and is set to null on dispose.
        /// </summary>
        protected Dictionary<CellAnalyzerFsmEventsEnum, IStateTransition<T>> StateTransitions = new Dictionary<CellAnalyzerFsmEventsEnum, IStateTransition<T>>();
        protected ILogger Logger;

        public string Name { get; protected set; }
        public ILayoutRule LayoutRule { get; private set; }

        protected StateBase(string name, ILogger logger, ILayoutRule layoutRule)
        {
            // A null or empty name throws ArgumentException with the parameter name as its
            // message.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("name");

            if (logger == null)
                throw new ArgumentNullException("logger");

            if (layoutRule == null)
                throw new ArgumentNullException("layoutRule");

            Name = name;
            Logger = logger;
            LayoutRule = layoutRule;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a transition for eventType already exists.
        /// After Dispose the dictionary is null, so this call then throws NullReferenceException.
        /// </summary>
        public virtual void AddStateTransition(CellAnalyzerFsmEventsEnum eventType, IStateTransition<T> stateTransition)
        {
            this.StateTransitions.Add(eventType, stateTransition);
        }

        public virtual void HandleEvent(IContext context)
        {
            var prevState = context.PreviousState;
        }

        public virtual void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing && this.StateTransitions != null)
            {
                // The field is cleared before the transitions are walked, so a nested Dispose on
                // this same state returns at once and a cycle of transitions leading back here
                // does not recurse forever.
                var transitions = this.StateTransitions;
                this.StateTransitions = null;
                transitions.Values.ToList().ForEach((st) =>
                {
                    // Only next states that derive from StateBase<T> with the same T are disposed;
                    // any other IState is not disposed and is only released when the transition is
                    // disposed.
                    if (st.NextState is StateBase<T>)
                    {
                        (st.NextState as StateBase<T>).Dispose();
                        st.NextState = null;
                    }

                    st.Dispose();
                });

                transitions.Clear();
            }
        }
    }
}
