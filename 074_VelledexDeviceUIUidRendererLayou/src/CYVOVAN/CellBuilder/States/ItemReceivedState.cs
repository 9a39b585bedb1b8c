/*
 * Collects consecutive layout items into the current cell's CellItemList and closes that cell as a
 * CellViewModel on MasterResultList when a break or the end of input arrives. Items loop back into
 * this same state, so any number of them join one cell. A column break moves on to
 * CbFromItemState, a row break to RowIsEmptyState and the end of input to EndState. Every handler
 * reads and writes the shared ICellAnalyzerContext, so the list built up here is the one handed to
 * the closing cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder.States
{
    public class ItemReceivedState : CellAnalyzerFsmStateBase<ILayoutItem>
    {
        #region Dynamically Generated
        #endregion
        public ItemReceivedState(ILogger logger, ILayoutRule layoutRule) : base(CellAnalyzerStateEnum.ItemReceivedState.ToString(),logger, layoutRule)
        {
        }

        public override void Initialize(Dictionary<CellAnalyzerStateEnum, CellAnalyzerFsmStateBase<ILayoutItem>> states)
        {
            StateTransitions.Add(
                CellAnalyzerFsmEventsEnum.Columnbreak,
                new StateTransition<ILayoutItem>(
                    FinalCellAdded,
                    ErrorSet,
                    states[CellAnalyzerStateEnum.CbFromItemState]));
            StateTransitions.Add(
                CellAnalyzerFsmEventsEnum.Item,
                new StateTransition<ILayoutItem>(
                    AddItemToCurrentCell,
                    ErrorSet,
                    states[CellAnalyzerStateEnum.ItemReceivedState]));
            // A row break closes the open cell and the break item follows it.
            StateTransitions.Add(
                CellAnalyzerFsmEventsEnum.Rowbreak,
                new StateTransition<ILayoutItem>(
                    ItemReceived,
                    ErrorSet,
                    states[CellAnalyzerStateEnum.RowIsEmptyState]));
            StateTransitions.Add(
                CellAnalyzerFsmEventsEnum.NoMoreItemToProcess,
                new StateTransition<ILayoutItem>(
                    EmptyString,
                    ErrorSet,
                    states[CellAnalyzerStateEnum.EndState]));
        }

        /// <summary>
        /// Closes the open cell with the items collected so far when input ends; unlike the
        /// row-break handler, it appends no break item.
        /// </summary>
        private void EmptyString(ILayoutItem item, IContext context)
        {
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
            var closedCell = new CellViewModel(cellAnalyzerContext.CellItemList, Logger, LayoutRule);
            cellAnalyzerContext.MasterResultList.Add(closedCell);
        }

        private void ItemReceived(ILayoutItem item, IContext context)
        {
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
            var closedCell = new CellViewModel(cellAnalyzerContext.CellItemList, Logger, LayoutRule);
            cellAnalyzerContext.MasterResultList.Add(closedCell);
            cellAnalyzerContext.MasterResultList.Add(item);
        }

        /// <summary>
        /// Appends to the list that was opened when the first item of the cell arrived, so the cell
        /// stays open until a break or the end of input closes it.
        /// </summary>
        private static void AddItemToCurrentCell(ILayoutItem item, IContext context)
        {
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
            cellAnalyzerContext.CellItemList.Add(item);
        }

        private void FinalCellAdded(ILayoutItem item, IContext context)
        {
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
            var finalCell = new CellViewModel(cellAnalyzerContext.CellItemList, Logger, LayoutRule);
            cellAnalyzerContext.MasterResultList.Add(finalCell);
            // Last() throws on an empty list; each Item transition shown that enters this state
            // puts the received item into the list first.
            if (cellAnalyzerContext.CellItemList.Last() is IImageViewModel image && !image.IsInLineImage)
            {
                // A non-inline image that spans more than one column gets exactly one extra empty
                // cell after its own cell, whatever the span: XSpanCount 3 adds one cell, and
                // XSpanCount 1 adds none.
                if (image.XSpanCount > 1)
                {
                    var lastCell = new CellViewModel(new List<ILayoutItem>(), Logger, LayoutRule);
                    cellAnalyzerContext.MasterResultList.Add(lastCell);
                }
            }
        }
        private void ErrorSet(Exception ex, IContext context)
        {
        }
    }
}
