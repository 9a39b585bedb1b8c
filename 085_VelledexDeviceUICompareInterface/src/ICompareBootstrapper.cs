namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common.Interfaces;

    /// <summary>
    /// CompareBootstrapper
    /// </summary>
    public interface ICompareBootstrapper
    {
        /// <summary>
        /// Bootstrap service
        /// </summary>
        /// <param name="leftContentInfo"> left cotent inforamtion</param>
        /// <param name="rightContentInfo"> right cotent inforamtion</param>
        /// <param name="hostServices">host services</param>
        /// <param name="mainItemViewModelFactory">factory</param>
        /// <param name="parameterViewModelFactory">factory</param>
        /// <param name="shouldShowVerticalParameters">variable</param>
        /// <param name="compareRendererBehavior">compare Renderer Behavior</param>
        /// <param name="eventAggregator"> eventAggregator</param>
        /// <returns>ICompareUidRenderer instance</returns>
        ICompareUidRenderer Bootstrap(UidCompareContentInfo leftContentInfo, ViewCompareContentInfo rightContentInfo, IHostServices hostServices, IMainItemViewModelFactory mainItemViewModelFactory, IParameterViewModelFactory parameterViewModelFactory, bool shouldShowVerticalParameters, ICompareRendererBehavior compareRendererBehavior, IEventAggregator eventAggregator);
    }
}
