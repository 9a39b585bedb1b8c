using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder.States
{
    public partial class RowIsEmptyState : CellAnalyzerFsmStateBase<ILayoutItem>
    {
        public RowIsEmptyState(ILogger logger, ILayoutRule layoutRule) : base(CellAnalyzerStateEnum.RowIsEmptyState.ToString(), logger, layoutRule) { }

        public override void Initialize(Dictionary<CellAnalyzerStateEnum, CellAnalyzerFsmStateBase<ILayoutItem>> states)
        {
            // Adding an item while the row is empty opens a new cell holding just that item and
            // moves on to collecting further items for it.
            this.StateTransitions.Add(CellAnalyzerFsmEventsEnum.Item, new StateTransition<ILayoutItem>(this.CreateNewCell, this.FsmBaseExceptionHandler, states[CellAnalyzerStateEnum.ItemReceivedState]));
            // A row break on a row that is still empty stores the break item itself as the row's
            // result and stays in this state for the next row.
            this.StateTransitions.Add(CellAnalyzerFsmEventsEnum.Rowbreak, new StateTransition<ILayoutItem>(this.AddEmptyRow, this.FsmBaseExceptionHandler, states[CellAnalyzerStateEnum.RowIsEmptyState]));
            // A column break on an empty row first stores an empty cell view model for this row,
            // then moves to CbFromRbState.
            this.StateTransitions.Add(CellAnalyzerFsmEventsEnum.Columnbreak, new StateTransition<ILayoutItem>(this.NewRowBeginHandler, this.FsmBaseExceptionHandler, states[CellAnalyzerStateEnum.CbFromRbState]));
            // At the end of input nothing is added and the machine moves to EndState.
            this.StateTransitions.Add(CellAnalyzerFsmEventsEnum.NoMoreItemToProcess, new StateTransition<ILayoutItem>(this.StartAnalysisHandler, this.FsmBaseExceptionHandler, states[CellAnalyzerStateEnum.EndState]));
        }

        private void CreateNewCell(ILayoutItem layoutItem, IContext context)
        {
            ((ICellAnalyzerContext<ILayoutItem>)context).CellItemList = new List<ILayoutItem> { layoutItem };
        }

        private void AddEmptyRow(ILayoutItem layoutItem, IContext context)
        {
            ((ICellAnalyzerContext<ILayoutItem>)context).MasterResultList.Add(layoutItem);
        }

        private void NewRowBeginHandler(ILayoutItem layoutItem, IContext context)
        {
            ICellAnalyzerContext<ILayoutItem> ctx = ((ICellAnalyzerContext<ILayoutItem>)context);
            // The empty cell gets a new, empty item list and this state's logger and layout rule;
            // the incoming item is not used.
            var emptyItem = new CellViewModel(new List<ILayoutItem>(), Logger, this.LayoutRule);
            ctx.MasterResultList.Add(emptyItem);
        }

        private void StartAnalysisHandler(ILayoutItem layoutItem, IContext context)
        {
        }
    }
}
