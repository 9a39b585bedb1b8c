using System;
using System.Linq;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface defining the API for a chart view model factory registry. The registry is used to support the creation
    /// of chart view models through the requisite chart view model item factories.
    /// </summary>
    public interface IChartViewModelFactoryRegistry
    {
        #region Interface Methods

        /// <summary>
        /// Gets the chart view model item factory, for a chart of the specified type from the item factory registry.
        /// </summary>
        /// <param name="chartType">Type of chart to get factory for.</param>
        /// <returns>The item factory for the chart of the type specified</returns>
        IItemViewModelFactory<IUidChart> GetItemViewModelFactoryFromModel(ChartTypeEnum chartType);

        /// <summary>
        /// Using the chart view model factory registry, uses the requisite chart view model item factory to create an
        /// instance of the matching chart view model.
        /// </summary>
        /// <param name="uidChartModel">Instance of <see cref="IUidChart"/> that
        /// represents the layout for the chart.</param>
        /// <returns>Chart view model corresponding to the chart model being passed in</returns>
        IItemViewModel CreateViewModel(IUidChart uidChartModel);

        #endregion
    }
}
