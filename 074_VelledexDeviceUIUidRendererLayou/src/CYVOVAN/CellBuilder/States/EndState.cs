/*
 * Terminal state of the cell analyzer. Its HandleEvent override never calls the base handling, so
 * once the machine reaches this state no further transitions run and MasterResultList stays as the
 * other states built it.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder.States
{
    public class EndState : CellAnalyzerFsmStateBase<ILayoutItem>
    {
        #region Dynamically Generated
        #endregion
        public EndState(ILogger logger, ILayoutRule layoutRule) : base(CellAnalyzerStateEnum.EndState.ToString(),logger, layoutRule)
        {
        }
        
        public override void HandleEvent(IContext context)
        {
            var cellAnalyzerContext = context as ICellAnalyzerContext<ILayoutItem>;
           
        }
    }
}
