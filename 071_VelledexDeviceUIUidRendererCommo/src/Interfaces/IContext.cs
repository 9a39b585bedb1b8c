using Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface for Context.
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// Gets or sets the CellAnalyzer event.
        /// </summary>
        CellAnalyzerFsmEventsEnum ItemEvent { get; set; }

        /// <summary>
        /// Gets or sets the previous IState.
        /// </summary>
        IState PreviousState { get; set; }
    }
}
