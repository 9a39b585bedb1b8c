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
    /// Class representing StripTrendingChartViewModelFactory.
    /// </summary>
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Implementations.Factories.Charts.ChartViewModelFactory" />
    public class StripTrendingChartViewModelFactory : ChartViewModelFactory
    {
        /// <summary>
        /// These dependencies are passed to the base constructor and also kept here. They are
        /// forwarded unchanged to every strip trending view model.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        private readonly ILimitsResolver limitsResolver;
        private readonly IUiPropertiesProvider uiPropertiesProvider;
        /// <summary>
        /// Initializes a new instance of the <see cref="StripTrendingChartViewModelFactory"/> class.
        /// </summary>
        /// <param name="hostActionNotificationService">The host action notification service.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="limitsResolver">The limits resolver.</param>
        /// <param name="uiPropertiesProvider">The UI properties provider.</param>
        /// <exception cref="System.ArgumentNullException">hostActionNotificationService is null.</exception>
        public StripTrendingChartViewModelFactory(IActionNotificationService hostActionNotificationService, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, logger, limitsResolver, uiPropertiesProvider)
        {
            // This check runs after the base constructor has received the argument. The event
            // aggregator, limits resolver and UI properties provider are not checked and may be
            // null.
            if (hostActionNotificationService == null)
            {
                throw new ArgumentNullException(nameof(hostActionNotificationService));
            }

            this.HostActionNotificationService = hostActionNotificationService;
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
            // Each call creates a new view model; no instance is reused across charts.
            return new StripTrendingChartViewModel(HostActionNotificationService, uidBaseNode, Logger, eventAggregator, limitsResolver, uiPropertiesProvider);
        }

        /// <summary>
        /// Creates the item view model.
        /// </summary>
        /// <param name="uidBaseNode">The uid base node.</param>
        /// <param name="uidChartContent">Chart content node.</param>
        /// <returns>Returns the chart view model.</returns>
        public override IItemViewModel CreateItemViewModel(IUidChart uidBaseNode, IUidChartContent uidChartContent)
        {
            // This overload takes chart content the caller has already read; the registry calls
            // only this form.
            return new StripTrendingChartViewModel(HostActionNotificationService, uidBaseNode, uidChartContent, Logger, eventAggregator, limitsResolver, uiPropertiesProvider);
        }
    }
}
