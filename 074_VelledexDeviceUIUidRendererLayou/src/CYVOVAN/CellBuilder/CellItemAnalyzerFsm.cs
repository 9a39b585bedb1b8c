/*
 * Splits a sequence of layout items into cells by running a finite state machine whose six states
 * are built once per instance and share one dictionary. ProcessItemsIntoCells copies the input,
 * resets a context object that is kept between calls, and starts the machine at the row-is-empty
 * state. The context carries the item enumerator and the master result list the states work on.
 * The output is whatever the states have added to that list by the time the first HandleEvent call
 * returns. A single lock guards state construction, each run and the disposal of the states.
 */
namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder
{
    #region Import Namespaces
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using CCS.Common.Logging.Interfaces;
    using DeviceUI.UidRenderer.Common.FiniteStateMachine;
    using DeviceUI.UidRenderer.Common.Interfaces;
    using DeviceUI.UidRenderer.Interfaces;
    using Common;
    using States;
    #endregion

    public class CellItemAnalyzerFsm : ICellAnalyzerFiniteStateMachine<ILayoutItem>, IFiniteStateMachine, System.IDisposable
    {
        #region PrivateMembers
        /// <summary>
        /// Keyed by state kind; every state receives this same dictionary in Initialize and looks
        /// up its transition targets in it.
        /// </summary>
        private Dictionary<CellAnalyzerStateEnum, CellAnalyzerFsmStateBase<ILayoutItem>> _states = new Dictionary<CellAnalyzerStateEnum, CellAnalyzerFsmStateBase<ILayoutItem>>();
        /// <summary>
        /// Created on the first non-empty call and reused afterwards, with its fields reset at the
        /// start of each run.
        /// </summary>
        private ICellAnalyzerContext<ILayoutItem> _cellAnalyzerContext;
        private List<ILayoutItem> _itemList;
        private readonly ILogger _logger;
        private readonly ILayoutRule _rule;
        private readonly object _syncRoot = new object();
        #endregion

        #region Constructor
        /// <summary>
        /// Both arguments are required because they are handed to every state the machine builds.
        /// </summary>
        public CellItemAnalyzerFsm(ILogger logger, ILayoutRule layoutRule)
        {
            if (logger == null)
            {
                throw new System.ArgumentNullException("logger");
            }

            if (layoutRule == null)
            {
                throw new System.ArgumentNullException("layoutRule");
            }

            this._logger = logger;
            this._rule = layoutRule;
            this.InitState();
        }
        #endregion

        private void InitState()
        {
            lock (this._syncRoot)
            {
                // All six states are added before any is initialized, because Initialize indexes
                // this dictionary for its targets, and a key not yet present would make that
                // lookup throw KeyNotFoundException.
                this._states.Add(CellAnalyzerStateEnum.RowIsEmptyState, new RowIsEmptyState(this._logger, this._rule));
                this._states.Add(CellAnalyzerStateEnum.ItemReceivedState, new ItemReceivedState(this._logger, this._rule));
                this._states.Add(CellAnalyzerStateEnum.CbFromItemState, new CbFromItemState(this._logger, this._rule));
                this._states.Add(CellAnalyzerStateEnum.CbFromCbState, new CbFromCbState(this._logger, this._rule));
                this._states.Add(CellAnalyzerStateEnum.CbFromRbState, new CbFromRbState(this._logger, this._rule));
                this._states.Add(CellAnalyzerStateEnum.EndState, new EndState(this._logger, this._rule));

                // initialize state objects
                this._states[CellAnalyzerStateEnum.RowIsEmptyState].Initialize(this._states);
                this._states[CellAnalyzerStateEnum.ItemReceivedState].Initialize(this._states);
                this._states[CellAnalyzerStateEnum.CbFromItemState].Initialize(this._states);
                this._states[CellAnalyzerStateEnum.CbFromCbState].Initialize(this._states);
                this._states[CellAnalyzerStateEnum.CbFromRbState].Initialize(this._states);
                this._states[CellAnalyzerStateEnum.EndState].Initialize(this._states);
            }
        }

        public IEnumerable<ILayoutItem> ProcessItemsIntoCells(IEnumerable<ILayoutItem> items)
        {
            // The copy gives the machine a list of its own to enumerate; a null argument throws
            // ArgumentNullException from the List constructor.
            this._itemList = new List<ILayoutItem>(items);

            // For empty input the empty copy is returned at once, and no context is created and no
            // state is entered.
            if (this._itemList.Count == 0)
            {
                return this._itemList;
            }

            if (this._cellAnalyzerContext == null)
            {
                this._cellAnalyzerContext = new CellAnalyzerContext<ILayoutItem>();
            }

            // init state values...
            this._cellAnalyzerContext.MasterResultList = null;
            // A fresh list for each run means a result returned by an earlier call is not appended
            // to by later runs.
            this._cellAnalyzerContext.MasterResultList = new List<ILayoutItem>();
            // The enumerator is placed in the context before the machine starts, since the states
            // are given no other reference to the item list.
            this._cellAnalyzerContext.ItemListEnumerator = this._itemList.GetEnumerator();
            this._cellAnalyzerContext.CellItemList = null;
            this._cellAnalyzerContext.PreviousState = null;

            lock (this._syncRoot)
            {
                // The whole run happens inside this single call, so the result list is complete
                // when it returns.
                this._states[CellAnalyzerStateEnum.RowIsEmptyState].HandleEvent(this._cellAnalyzerContext);
            }

            return this._cellAnalyzerContext.MasterResultList.AsEnumerable();
        }

        public virtual void Dispose()
        {
            this.Dispose(true);
        }
        /// <summary>
        /// Disposes every state, then drops the item list and the context; afterwards _states is
        /// null, so ProcessItemsIntoCells cannot be used again. Any exception is logged as an Error
        /// under the UidRenderer category and not rethrown.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            try
            {
                lock (this._syncRoot)
                {
                    if (this._states != null)
                    {
                        this._states.Values.ToList().ForEach(state => state.Dispose());
                        this._states.Clear();
                        this._states = null;
                    }
                }

                if (this._itemList != null)
                {
                    this._itemList.Clear();
                    this._itemList = null;
                }

                if (this._cellAnalyzerContext != null)
                {
                    (this._cellAnalyzerContext as System.IDisposable).Dispose();
                    this._cellAnalyzerContext = null;
                }
            }
            catch (System.Exception ex)
            {
                LogEntry log = new LogEntry("An exception occurred while process the Dispose(...) for CellItemAnalyzerFsm!",
                new List<string>() { "UidRenderer" }, TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this._logger.Log(log);
            }
        }
    }
}
