/*
 * Defines one state of the cell-analyzer machine, mapping each of four events to an action and a
 * next state; the actions write to the shared analyzer context. A row break, a column break and
 * the end of input each add an empty CellViewModel built with the state's logger and layout rule,
 * and only an item skips that and begins a new cell list instead. For example, two further column
 * breaks and then a row break leave three empty cells followed by the row-break item in the master
 * list, with the machine back in RowIsEmptyState.
 */
namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder.States
{
    #region Import Namespaces
    using System.Collections.Generic;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Interfaces;
    #endregion

    /// <summary>
    /// State reached after a column break that followed a column break; every transition but
    /// Item first adds an empty CellViewModel to the result.
    /// </summary>
    public class CbFromCbState : CellAnalyzerFsmStateBase<ILayoutItem>
    {
        /// <summary>
        /// The enum member's name serves as this state's name.
        /// </summary>
        public CbFromCbState(ILogger logger, ILayoutRule layoutRule) : base(CellAnalyzerStateEnum.CbFromCbState.ToString(), logger, layoutRule) { }
        public override void Initialize(Dictionary<CellAnalyzerStateEnum, CellAnalyzerFsmStateBase<ILayoutItem>> states)
        {
            // At the end of input an empty cell is added, then the machine moves to EndState.
            this.StateTransitions.Add(CellAnalyzerFsmEventsEnum.NoMoreItemToProcess, new StateTransition<ILayoutItem>(new System.Action<ILayoutItem, IContext>((layoutItem, context) => this.DefaultFsmTransition(layoutItem, context)),
                new System.Action<System.Exception, IContext>((ex, context) => this.FsmBaseExceptionHandler(ex, context)),
                states[CellAnalyzerStateEnum.EndState]));
            // No empty cell is added here; the item itself opens the next cell list, and control
            // passes to ItemReceivedState.
            this.StateTransitions.Add(CellAnalyzerFsmEventsEnum.Item, new StateTransition<ILayoutItem>(new System.Action<ILayoutItem, IContext>((layoutItem, context) => this.CbStateState(layoutItem, context)),
                new System.Action<System.Exception, IContext>((ex, context) => this.FsmBaseExceptionHandler(ex, context)),
                states[CellAnalyzerStateEnum.ItemReceivedState]));
            this.StateTransitions.Add(CellAnalyzerFsmEventsEnum.Rowbreak, new StateTransition<ILayoutItem>(new System.Action<ILayoutItem, IContext>((layoutItem, context) => this.RbStateState(layoutItem, context)),
                new System.Action<System.Exception, IContext>((ex, context) => this.FsmBaseExceptionHandler(ex, context)),
                states[CellAnalyzerStateEnum.RowIsEmptyState]));
            // This transition points back at this same state, so repeated column breaks each add
            // one more empty cell.
            this.StateTransitions.Add(CellAnalyzerFsmEventsEnum.Columnbreak, new StateTransition<ILayoutItem>(new System.Action<ILayoutItem, IContext>((layoutItem, context) => this.EmptyStateState(layoutItem, context)),
               new System.Action<System.Exception, IContext>((ex, context) => this.FsmBaseExceptionHandler(ex, context)),
               states[CellAnalyzerStateEnum.CbFromCbState]));
        }

        #region State methods...
        /// <summary>
        /// Only the empty cell is stored; the column-break item passed in is not added to the
        /// result.
        /// </summary>
        private void EmptyStateState(ILayoutItem layoutItem, IContext context)
        {
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
            ILayoutItem newItem = new CellViewModel(new List<ILayoutItem>(), this.Logger, this.LayoutRule);
            cellAnalyzerContext.MasterResultList.Add(newItem);
        }
        /// <summary>
        /// Replaces any current cell list with a new one holding just this item.
        /// </summary>
        private void CbStateState(ILayoutItem layoutItem, IContext context)
        {
            (context as ICellAnalyzerContext<ILayoutItem>).CellItemList = new List<ILayoutItem>() { layoutItem };
        }
        /// <summary>
        /// The item argument is not used; the action only appends one empty cell before the move to
        /// EndState.
        /// </summary>
        private void DefaultFsmTransition(ILayoutItem layoutItem, IContext context)
        {
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
            ILayoutItem newItem = new CellViewModel(new List<ILayoutItem>(), this.Logger, this.LayoutRule);
            cellAnalyzerContext.MasterResultList.Add(newItem);
        }
        /// <summary>
        /// The empty cell is added before the row-break item, so in the result the break follows
        /// that cell.
        /// </summary>
        private void RbStateState(ILayoutItem layoutItem, IContext context)
        {
            ILayoutItem newItem = new CellViewModel(new List<ILayoutItem>(), this.Logger, this.LayoutRule);
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
            cellAnalyzerContext.MasterResultList.Add(newItem);
            cellAnalyzerContext.MasterResultList.Add(layoutItem);
        }
        #endregion
    }

}
