using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder.States
{
    /// <summary>
    /// Defines the <see cref="CbFromItemState" />
    /// </summary>
    public class CbFromItemState : CellAnalyzerFsmStateBase<ILayoutItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CbFromItemState"/> class.
        /// </summary>
        /// <param name="logger">The logger<see cref="ILogger"/>.</param>
        /// <param name="layoutRule">The layoutRule<see cref="ILayoutRule"/>.</param>
        public CbFromItemState(ILogger logger, ILayoutRule layoutRule) : base(CellAnalyzerStateEnum.CbFromItemState.ToString(), logger, layoutRule)
        { }

        /// <summary>
        /// Initializes the state.
        /// </summary>
        /// <param name="states">The states<see cref="Dictionary{CellAnalyzerStateEnum, CellAnalyzerFsmStateBase{ILayoutItem}}"/>.</param>
        public override void Initialize(Dictionary<CellAnalyzerStateEnum, CellAnalyzerFsmStateBase<ILayoutItem>> states)
        {
            // Every event that HandleEvent can raise needs an entry here, or the StateTransitions
            // lookup fails; the states dictionary must already hold EndState, ItemReceivedState,
            // RowIsEmptyState and CbFromCbState.
            StateTransitions.Add(CellAnalyzerFsmEventsEnum.NoMoreItemToProcess, new StateTransition<ILayoutItem>(HandleDoneItem, HandleItemError, states[CellAnalyzerStateEnum.EndState]));
            StateTransitions.Add(CellAnalyzerFsmEventsEnum.Item, new StateTransition<ILayoutItem>(HandleItemComplete, HandleItemError, states[CellAnalyzerStateEnum.ItemReceivedState]));
            StateTransitions.Add(CellAnalyzerFsmEventsEnum.Rowbreak, new StateTransition<ILayoutItem>(HandleRowBreakItem, HandleItemError, states[CellAnalyzerStateEnum.RowIsEmptyState]));
            StateTransitions.Add(CellAnalyzerFsmEventsEnum.Columnbreak, new StateTransition<ILayoutItem>(HandleColumnBreakItem, HandleItemError, states[CellAnalyzerStateEnum.CbFromCbState]));
        }

        /// <summary>
        /// The HandleColumnBreakItem.
        /// </summary>
        /// <param name="item">The item<see cref="ILayoutItem"/>.</param>
        /// <param name="context">The context<see cref="IContext"/>.</param>
        private void HandleColumnBreakItem(ILayoutItem item, IContext context)
        {
            ICellAnalyzerContext<ILayoutItem> cellAnalyzerContext = (ICellAnalyzerContext<ILayoutItem>)context;
            // The column break item is not added to the result list; only an empty cell marks its
            // place.
            ILayoutItem cvm = new CellViewModel(new List<ILayoutItem>(), Logger, LayoutRule);
            cellAnalyzerContext.MasterResultList.Add(cvm);
        }

        /// <summary>
        /// The HandleDoneItem.
        /// </summary>
        /// <param name="item">The item<see cref="ILayoutItem"/>.</param>
        /// <param name="context">The context<see cref="IContext"/>.</param>
        private void HandleDoneItem(ILayoutItem item, IContext context)
        {
            ICellAnalyzerContext<ILayoutItem> cellAnalyzerContext = (ICellAnalyzerContext<ILayoutItem>)context;
            // At the end of the list an empty cell is appended and the item argument is ignored.
            ILayoutItem cvm = new CellViewModel(new List<ILayoutItem>(), Logger, LayoutRule);
            cellAnalyzerContext.MasterResultList.Add(cvm);
        }

        /// <summary>
        /// The HandleItemComplete.
        /// </summary>
        /// <param name="item">The item<see cref="ILayoutItem"/>.</param>
        /// <param name="context">The context<see cref="IContext"/>.</param>
        private void HandleItemComplete(ILayoutItem item, IContext context)
        {
            ICellAnalyzerContext<ILayoutItem> cellAnalyzerContext = (ICellAnalyzerContext<ILayoutItem>)context;
            ILayoutItem cvm;

            // Only items spanning more than one column are checked, so single-column items never
            // open an extra cell.
            if (LayoutRule.IsColumnRowRuleEnabled && item.XSpanCount > 1)
            {
                int currentRowCellSpanCount = 0;
                // Only the part of the result list after the last row break counts toward the
                // current row's span.
                foreach (ILayoutItem t in cellAnalyzerContext.MasterResultList)
                {
                    if (t is IRowBreak)
                    {
                        // The reset comes before the add, so the row break's own XSpanCount is
                        // counted toward the new row.
                        currentRowCellSpanCount = 0;
                    }

                    currentRowCellSpanCount += t.XSpanCount;
                }


                // For example, with a limit of 4 and 3 columns already used, an item spanning 2
                // gives 5, which is more than 4, so an empty cell is appended first; a total that
                // exactly equals the limit does not trigger this.
                if (currentRowCellSpanCount + item.XSpanCount > LayoutRule.MaximumNumberOfColumnsPerRow)
                {
                    cvm = new CellViewModel(new List<ILayoutItem>(), Logger, LayoutRule);
                    cellAnalyzerContext.MasterResultList.Add(cvm);
                }
            }

            // The item starts a new cell list and is not yet added to the result list; the next
            // state handles it from here.
            cellAnalyzerContext.CellItemList = new List<ILayoutItem>() { item };
        }

        /// <summary>
        /// The HandleRowBreakItem.
        /// </summary>
        /// <param name="item">The item<see cref="ILayoutItem"/>.</param>
        /// <param name="context">The context<see cref="IContext"/>.</param>
        private void HandleRowBreakItem(ILayoutItem item, IContext context)
        {
            ICellAnalyzerContext<ILayoutItem> cellAnalyzerContext = (ICellAnalyzerContext<ILayoutItem>)context;
            // An empty cell is added ahead of the row break item, so a row break never comes
            // directly after the previous row's entries.
            ILayoutItem cvm = new CellViewModel(new List<ILayoutItem>(), Logger, LayoutRule);
            cellAnalyzerContext.MasterResultList.Add(cvm);
            cellAnalyzerContext.MasterResultList.Add(item);
        }

        /// <summary>
        /// The HandleItemError.
        /// </summary>
        /// <param name="ex">The ex<see cref="Exception"/>.</param>
        /// <param name="context">The context<see cref="IContext"/>.</param>
        private void HandleItemError(Exception ex, IContext context)
        {
        }
    }
}
