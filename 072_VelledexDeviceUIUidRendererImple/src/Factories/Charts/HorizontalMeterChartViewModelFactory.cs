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
    /// Class representing HorizontalMeterChartViewModelFactory.
    /// </summary>
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Implementations.Factories.Charts.ChartViewModelFactory" />
    public class HorizontalMeterChartViewModelFactory : ChartViewModelFactory
    {
        /// <summary>
        /// These dependencies are passed to the base constructor and also kept here. They are
        /// forwarded unchanged to every horizontal meter view model.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        private readonly ILimitsResolver limitsResolver;
        private readonly IUiPropertiesProvider uiPropertiesProvider;

        /// <summary>Initializes a new instance of the <see cref="HorizontalMeterChartViewModelFactory" /> class.</summary>
        /// <param name="hostActionNotificationService">The host action notification service.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="limitsResolver">The limits resolver.</param>
        /// <param name="uiPropertiesProvider">The UI properties provider.</param>
        /// <exception cref="ArgumentNullException">hostActionNotificationService is null.</exception>
        public HorizontalMeterChartViewModelFactory(IActionNotificationService hostActionNotificationService, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, logger, limitsResolver, uiPropertiesProvider)
        {
            // The base constructor has already received this argument when the check runs. The
            // event aggregator, limits resolver and UI properties provider are not checked and may
            // reach the view model as null.
            if (hostActionNotificationService == null)
            {
                throw new ArgumentNullException(nameof(hostActionNotificationService));
            }

            this.eventAggregator = eventAggregator;
            HostActionNotificationService = hostActionNotificationService;
            this.limitsResolver = limitsResolver;
            this.uiPropertiesProvider = uiPropertiesProvider;
        }

        /// <summary>Creates the item view model.</summary>
        /// <param name="uidBaseNode">The uid base node.</param>
        /// <returns>returns chart view model</returns>
        public override IItemViewModel CreateItemViewModel(IUidChart uidBaseNode)
        {
            // Each call returns a new view model; nothing is cached or shared between charts.
            return new HorizontalMeterChartViewModel(HostActionNotificationService, uidBaseNode, Logger, eventAggregator, limitsResolver, uiPropertiesProvider);
        }

        /// <summary>Creates the item view model.</summary>
        /// <param name="uidBaseNode">The uid base node.</param>
        /// <param name="uidChartContent">Chart content node.</param>
        /// <returns>returns chart view model</returns>
        public override IItemViewModel CreateItemViewModel(IUidChart uidBaseNode, IUidChartContent uidChartContent)
        {
            // This overload takes chart content the caller has already read, which is how the
            // registry calls it.
            return new HorizontalMeterChartViewModel(HostActionNotificationService, uidBaseNode, uidChartContent, Logger, eventAggregator, limitsResolver, uiPropertiesProvider);
        }
    }
}
