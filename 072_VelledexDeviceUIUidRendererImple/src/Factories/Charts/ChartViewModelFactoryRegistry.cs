using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Charts
{
    /// <summary>
    /// Class representing ChartViewModelFactoryRegistry.
    /// </summary>
    /// <seealso cref="IChartViewModelFactoryRegistry" />
    public class ChartViewModelFactoryRegistry : IChartViewModelFactoryRegistry
    {
        private readonly ILogger logger;
        /// <summary>
        /// Keyed by chart kind with one creator per kind. The first creator registered for a kind
        /// is kept, and later ones for the same kind are dropped.
        /// </summary>
        private readonly Dictionary<ChartTypeEnum, ChartViewModelFactory> itemViewModelfactories = new Dictionary<ChartTypeEnum, ChartViewModelFactory>();

        /// <summary>Initializes a new instance of the <see cref="ChartViewModelFactoryRegistry" /> class.</summary>
        /// <param name="logger">The logger.</param>
        /// <exception cref="ArgumentNullException">logger is null.</exception>
        public ChartViewModelFactoryRegistry(ILogger logger)
        {
            // Fails at construction so that a missing logger never reaches the registry's later
            // use.
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            this.logger = logger;
        }

        /// <summary>
        /// Registers the item view model factory.
        /// </summary>
        /// <param name="chartType">Type of the chart.</param>
        /// <param name="chartViewModelFactory">The item view model factory.</param>
        /// <exception cref="ArgumentNullException">chartViewModelFactory is null.</exception>
        public void RegisterItemViewModelFactory(ChartTypeEnum chartType, ChartViewModelFactory chartViewModelFactory)
        {
            if (chartViewModelFactory == null)
            {
                throw new ArgumentNullException(nameof(chartViewModelFactory));
            }

            // A duplicate registration is ignored without an error, so the first creator
            // registered for a kind wins and registration order matters.
            if (this.itemViewModelfactories.ContainsKey(chartType))
            {
                return;
            }

            this.itemViewModelfactories.Add(chartType, chartViewModelFactory);
        }

        /// <summary>
        /// Gets the item view model factory from model.
        /// </summary>
        /// <param name="chartType">Type of the chart.</param>
        /// <returns>The item view model factory registered for the chart type.</returns>
        public IItemViewModelFactory<IUidChart> GetItemViewModelFactoryFromModel(ChartTypeEnum chartType)
        {
            // The dictionary indexer throws KeyNotFoundException when nothing is registered for
            // the kind; no fallback is applied here.
            return this.itemViewModelfactories[chartType];
        }

        /// <summary>
        /// Creates and configures view model based on Uid Device Chart Model.
        /// </summary>
        /// <param name="uidChartModel">The Uid device Chart model.</param>
        /// <returns>An object of the configured view model.</returns>
        public IItemViewModel CreateViewModel(IUidChart uidChartModel)
        {
            // A null chart model throws NullReferenceException here. The content is read once, and
            // its Data is both the source of the chart kind and the value passed to the creator.
            var uidChartContent = uidChartModel.GetContent();
            var chartTypeEnum = uidChartContent.Data.GetChartType();
            // A chart kind that cannot be read is shown as a sweep trend rather than failing. This
            // path still needs a Sweep creator to be registered, or the lookup throws
            // KeyNotFoundException.
            if (chartTypeEnum.Status.IsSuccessful == false)
            {
                return itemViewModelfactories[ChartTypeEnum.Sweep].CreateItemViewModel(uidChartModel, uidChartContent.Data);
            }
            // A kind that is read successfully but has no registered creator throws
            // KeyNotFoundException instead of falling back to sweep trending.
            return itemViewModelfactories[chartTypeEnum.Data].CreateItemViewModel(uidChartModel, uidChartContent.Data);
        }
    }
}
