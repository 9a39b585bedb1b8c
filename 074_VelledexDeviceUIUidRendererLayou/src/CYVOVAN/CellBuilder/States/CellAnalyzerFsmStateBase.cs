using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder.States
{
    /// <summary>
    /// Defines the <see cref="CellAnalyzerFsmStateBase<T>" />
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class CellAnalyzerFsmStateBase<T> : StateBase<T>
    {
        /// <summary>
        /// Defines the FsmEvents.
        /// </summary>
        protected Dictionary<Type, CellAnalyzerFsmEventsEnum> FsmEvents = new Dictionary<Type, CellAnalyzerFsmEventsEnum>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CellAnalyzerFsmStateBase{T}"/> class.
        /// </summary>
        /// <param name="name">The name<see cref="string"/>.</param>
        /// <param name="logger">The logger<see cref="ILogger"/>.</param>
        /// <param name="layoutRule">The layoutRule<see cref="ILayoutRule"/>.</param>
        protected CellAnalyzerFsmStateBase(string name, ILogger logger, ILayoutRule layoutRule) : base(name, logger, layoutRule)
        { }

        /// <summary>
        /// The Initialize.
        /// </summary>
        /// <param name="states">The states<see cref="Dictionary{CellAnalyzerStateEnum, CellAnalyzerFsmStateBase{T}}"/>.</param>
        public virtual void Initialize(Dictionary<CellAnalyzerStateEnum, CellAnalyzerFsmStateBase<T>> states)
        { }

        /// <summary>
        /// The HandleEvent.
        /// </summary>
        /// <param name="context">The context<see cref="IContext"/>.</param>
        public override void HandleEvent(IContext context)
        {
            // Each call reads one item, picks an event, runs that transition's handler and then
            // recurses into the next state, so the call stack grows with the number of items
            // walked.
            try
            {
                CellAnalyzerContext<T> cellAnalyzerContext = (CellAnalyzerContext<T>)context;

                // An exhausted enumerator raises NoMoreItemToProcess; Current is not valid after
                // MoveNext returns false, so its handler must not read the item it is passed.
                if (!cellAnalyzerContext.ItemListEnumerator.MoveNext())
                {
                    context.ItemEvent = CellAnalyzerFsmEventsEnum.NoMoreItemToProcess;
                }
                else if (cellAnalyzerContext.ItemListEnumerator.Current is IColumnBreak)
                {
                    context.ItemEvent = CellAnalyzerFsmEventsEnum.Columnbreak;
                }
                else if (cellAnalyzerContext.ItemListEnumerator.Current is IRowBreak)
                {
                    context.ItemEvent = CellAnalyzerFsmEventsEnum.Rowbreak;
                }
                else
                {
                    context.ItemEvent = CellAnalyzerFsmEventsEnum.Item;
                }

                // The base handling runs after ItemEvent is set, so it sees the event chosen for
                // this item.
                base.HandleEvent(context);
                // PreviousState is set before the next state runs, so that state can see which
                // state handed over to it.
                cellAnalyzerContext.PreviousState = this;
                // The handler runs before control moves on, so the next state starts from the
                // result list and cell list this handler leaves behind.
                StateTransitions[context.ItemEvent].HandleNextItem(cellAnalyzerContext.ItemListEnumerator.Current, context);
                StateTransitions[context.ItemEvent].NextState.HandleEvent(context);
            }
            catch (Exception ex)
            {
                Logger.Log(new LogEntry(string.Format("{0}", ex)));
                // The error handler is picked by ItemEvent, so a failure before any event is set
                // uses whatever event the context already holds; the exception is still rethrown
                // to the caller.
                StateTransitions[context.ItemEvent].HandleError(ex, context);
                throw;
            }
        }

        /// <summary>
        /// Error handler of a transition. HandleEvent has already logged the exception and
        /// rethrows it after this call, so nothing more is done here.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="context">The context<see cref="IContext"/>.</param>
        protected void FsmBaseExceptionHandler(Exception ex, IContext context)
        {
        }

        /// <summary>
        /// The Dispose.
        /// </summary>
        public override void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The Dispose.
        /// </summary>
        /// <param name="disposing">The disposing<see cref="bool"/>.</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The null check lets Dispose run more than once without failing.
                    if (FsmEvents != null)
                    {
                        FsmEvents.Clear();
                    }
                    FsmEvents = null;
                }
                catch (Exception ex)
                {
                    Logger.Log(new LogEntry(string.Format("Error while disposing CellAnalyzerFsmStateBase. Error: {0}", ex)));
                }
            }
        }
    }
}
