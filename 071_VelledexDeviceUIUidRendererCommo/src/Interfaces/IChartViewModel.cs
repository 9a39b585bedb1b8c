using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Common interface for Chart View Models - Normal chart, Gauge chart, etc.
    /// </summary>
    public interface IChartViewModel:
        IComplexItemViewModel, 
        ISubscribable,
        IItemViewModelDataInitialization,
        IMinMaxChangeCallback
    {
        /// <summary>
        /// Gets the source list viewmodel.
        /// </summary>
        SourceListViewModel SourceList { get; }

        /// <summary>
        /// Gets the cycle time.
        /// </summary>
        uint CycleTime { get; }

        /// <summary>
        /// Gets the chart length.
        /// </summary>
        int Length { get; }

        /// <summary>
        /// Updates the chart with new labels, help, Min or Max.
        /// </summary>
        /// <param name="content">Content to update the chart with.</param>
        /// <returns></returns>
        Task UpdateChartContent(IUidContent content);

        /// <summary>
        /// Returns IUidChartContent content as represented by this viewmodel.
        /// </summary>
        /// <returns></returns>
        IUidChartContent GetLayoutContent();
    }
}
