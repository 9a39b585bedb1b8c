using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Charts
{
    /// <summary>
    /// Class representing SweepTrendingChartViewModelFactory.
    /// </summary>
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Implementations.Factories.Charts.ChartViewModelFactory" />
    public class SweepTrendingChartViewModelFactory : ChartViewModelFactory
    {
        /// <summary>
        /// These dependencies are passed to the base constructor and also kept here. This creator
        /// also serves charts whose kind the registry cannot read.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        private readonly ILimitsResolver limitsResolver;
        private readonly IUiPropertiesProvider uiPropertiesProvider;
        /// <summary>
        /// Initializes a new instance of the <see cref="SweepTrendingChartViewModelFactory"/> class.
        /// </summary>
        /// <param name="hostActionNotificationService">The host action notification service.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="limitsResolver">The limits resolver.</param>
        /// <param name="uiPropertiesProvider">The UI properties provider.</param>
        /// <exception cref="System.ArgumentNullException">hostActionNotificationService is null.</exception>
        public SweepTrendingChartViewModelFactory(IActionNotificationService hostActionNotificationService, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, logger, limitsResolver, uiPropertiesProvider)
        {
            // This check runs after the base constructor has received the argument. The other
            // dependencies are not checked and are passed through even when null.
            if (hostActionNotificationService == null)
            {
                throw new ArgumentNullException(nameof(hostActionNotificationService));
            }

            HostActionNotificationService = hostActionNotificationService;
            this.eventAggregator = eventAggregator;
            this.limitsResolver = limitsResolver;
            this.uiPropertiesProvider = uiPropertiesProvider;
        }

        /// <summary>
        /// Creates the item view model.
        /// </summary>
        /// <param name="uidBaseNode">The uid base node.</param>
        /// <returns>Returns the chart view model.</returns>
        public override IItemViewModel CreateItemViewModel(IUidChart uidBaseNode)
        {
            // Each call creates a new view model, so fallback charts each get their own instance.
            return new SweepTrendingChartViewModel(HostActionNotificationService, uidBaseNode, Logger, eventAggregator, limitsResolver, uiPropertiesProvider);
        }

        /// <summary>
        /// Creates the item view model.
        /// </summary>
        /// <param name="uidBaseNode">The uid base node.</param>
        /// <param name="uidChartContent">Chart content node.</param>
        /// <returns>Returns the chart view model.</returns>
        public override IItemViewModel CreateItemViewModel(IUidChart uidBaseNode, IUidChartContent uidChartContent)
        {
            // The registry calls this overload both for sweep charts and for charts whose kind
            // could not be read, passing in content it has already read.
            return new SweepTrendingChartViewModel(HostActionNotificationService, uidBaseNode, uidChartContent, Logger, eventAggregator, limitsResolver, uiPropertiesProvider);
        }
    }
}
