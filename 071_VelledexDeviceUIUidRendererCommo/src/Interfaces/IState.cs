using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// State interface for the state management of the ChartState
    /// </summary>
    public interface IState
    {
        /// <summary>
        /// Name identifying this state of the chart.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Layout rule applied to the chart while it is in this state.
        /// </summary>
        ILayoutRule LayoutRule { get; }

        /// <summary>
        /// Actions to execute when an event occurs when in this state
        /// </summary>
        /// <param name="context"></param>
        void HandleEvent(IContext context);
    }
}
