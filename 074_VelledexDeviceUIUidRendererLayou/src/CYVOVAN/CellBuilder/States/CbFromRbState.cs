/*
 * Handles the events that can follow this cell-analyzer state, turning each into entries on the
 * shared context's MasterResultList or a fresh CellItemList before the machine moves on to the
 * next state. Initialize must run with the full state dictionary before any event arrives, because
 * each transition looks up its target state there. Column breaks, row breaks and end of input each
 * emit an empty CellViewModel, since no item has been collected for the current column in this
 * state. An item instead opens a new cell and hands over to ItemReceivedState.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder.States
{
    public class CbFromRbState : CellAnalyzerFsmStateBase<ILayoutItem>
    {
        #region Dynamically Generated
        #endregion

        public CbFromRbState(ILogger logger, ILayoutRule layoutRule) : base(CellAnalyzerStateEnum.CbFromRbState.ToString(),logger, layoutRule) { }
        
        public override void Initialize(Dictionary<CellAnalyzerStateEnum, CellAnalyzerFsmStateBase<ILayoutItem>> states)
        {
            // A further column break leaves this column empty: an empty cell is added and the
            // machine moves to CbFromCbState.
            StateTransitions.Add(
                CellAnalyzerFsmEventsEnum.Columnbreak, 
                new StateTransition<ILayoutItem>(
                    FinalCellAdded, 
                    ErrorSet, 
                    states[CellAnalyzerStateEnum.CbFromCbState]));
            StateTransitions.Add(
                CellAnalyzerFsmEventsEnum.Item, 
                new StateTransition<ILayoutItem>(
                    AddItemToCurrentCell, 
                    ErrorSet, 
                    states[CellAnalyzerStateEnum.ItemReceivedState]));
            // A row break emits the empty cell for the pending column and then the break item
            // itself, in that order, and RowIsEmptyState follows.
            StateTransitions.Add(
                CellAnalyzerFsmEventsEnum.Rowbreak, 
                new StateTransition<ILayoutItem>(
                    EmptyCell, 
                    ErrorSet, 
                    states[CellAnalyzerStateEnum.RowIsEmptyState]));
            // At the end of input an empty cell is added and the machine moves to EndState.
            StateTransitions.Add(
                CellAnalyzerFsmEventsEnum.NoMoreItemToProcess,
                new StateTransition<ILayoutItem>(
                    EmptyString,
                    ErrorSet,
                    states[CellAnalyzerStateEnum.EndState]));
        }

        private void EmptyString(ILayoutItem item, IContext context)
        {
            // The context must implement ICellAnalyzerContext<ILayoutItem>; for any other context
            // the as-cast yields null and the Add below throws NullReferenceException.
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
            var emptyCell = new CellViewModel(new List<ILayoutItem>(), Logger, LayoutRule);
            cellAnalyzerContext.MasterResultList.Add(emptyCell);
        }

        private void EmptyCell(ILayoutItem item, IContext context)
        {
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
            var emptyCell = new CellViewModel(new List<ILayoutItem>(), Logger, LayoutRule);
            cellAnalyzerContext.MasterResultList.Add(emptyCell);
            cellAnalyzerContext.MasterResultList.Add(item);
        }

        private static void AddItemToCurrentCell(ILayoutItem item, IContext context)
        {
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
            // A new list is assigned instead of clearing the old one, so the list already wrapped
            // in an earlier CellViewModel is not changed by the items ItemReceivedState appends
            // later.
            cellAnalyzerContext.CellItemList = new List<ILayoutItem> {item};
        }

        private void FinalCellAdded(ILayoutItem item, IContext context)
        {
           
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
            var emptyCell = new CellViewModel(new List<ILayoutItem>(), Logger, LayoutRule);
            cellAnalyzerContext.MasterResultList.Add(emptyCell);
        }
        private void ErrorSet(Exception ex, IContext context)
        {
        }
    }
}
