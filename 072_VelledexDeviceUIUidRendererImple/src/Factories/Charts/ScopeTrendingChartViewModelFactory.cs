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
    /// Class representing ScopeTrendingChartViewModelFactory.
    /// </summary>
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Implementations.Factories.Charts.ChartViewModelFactory" />
    public class ScopeTrendingChartViewModelFactory : ChartViewModelFactory
    {
        /// <summary>
        /// These dependencies are passed to the base constructor and also kept here. They are
        /// forwarded unchanged to every scope trending view model.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        private readonly ILimitsResolver limitsResolver;
        private readonly IUiPropertiesProvider uiPropertiesProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeTrendingChartViewModelFactory"/> class.
        /// </summary>
        /// <param name="hostActionNotificationService">The host action notification service.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="limitsResolver">The limits resolver.</param>
        /// <param name="uiPropertiesProvider">The UI properties provider.</param>
        /// <exception cref="System.ArgumentNullException">hostActionNotificationService is null.</exception>
        public ScopeTrendingChartViewModelFactory(IActionNotificationService hostActionNotificationService, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, logger, limitsResolver, uiPropertiesProvider)
        {
            // This check runs after the base constructor has received the argument. The other
            // dependencies are not checked, so a null one surfaces only inside the view model.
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
        /// <param name="uidBaseNode">The uid device node.</param>
        /// <returns>The Chart View Model</returns>
        public override IItemViewModel CreateItemViewModel(IUidChart uidBaseNode)
        {
            // Each call creates a new view model, so scope charts never share state through this
            // factory.
            return new ScopeTrendingChartViewModel(HostActionNotificationService, uidBaseNode, Logger, eventAggregator, limitsResolver, uiPropertiesProvider);
        }

        /// <summary>
        /// Creates the item view model.
        /// </summary>
        /// <param name="uidBaseNode">The uid device node.</param>
        /// <param name="uidChartContent">Chart content node</param>
        /// <returns>Returns chart view model.</returns>
        public override IItemViewModel CreateItemViewModel(IUidChart uidBaseNode, IUidChartContent uidChartContent)
        {
            // This overload takes chart content the caller has already read; the registry always
            // uses this form.
            return new ScopeTrendingChartViewModel(HostActionNotificationService, uidBaseNode, uidChartContent, Logger, eventAggregator, limitsResolver, uiPropertiesProvider);
        }
    }
}
