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
    /// Class representing GaugeMeterChartViewModelFactory.
    /// </summary>
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Implementations.Factories.Charts.ChartViewModelFactory" />
    public class GaugeMeterChartViewModelFactory : ChartViewModelFactory
    {
        /// <summary>
        /// These dependencies are kept here and also passed to the base constructor. They are
        /// forwarded unchanged to every gauge view model this factory creates.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        private readonly ITickMarksViewModelFactory tickMarksViewModelFactory;
        private readonly ILimitsResolver limitsResolver;
        private readonly IUiPropertiesProvider uiPropertiesProvider;
        /// <summary>Initializes a new instance of the <see cref="GaugeMeterChartViewModelFactory" /> class.</summary>
        /// <param name="hostActionNotificationService">The host action notification service.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="tickMarksViewModelFactory">The tick marks view model factory.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="limitsResolver">The limits resolver.</param>
        /// <param name="uiPropertiesProvider">The ui properties provider.</param>
        /// <exception cref="ArgumentNullException">hostActionNotificationService is null.</exception>
        /// <exception cref="ArgumentNullException">tickMarksViewModelFactory is null.</exception>
        public GaugeMeterChartViewModelFactory(IActionNotificationService hostActionNotificationService, ILogger logger, ITickMarksViewModelFactory tickMarksViewModelFactory, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, logger, limitsResolver, uiPropertiesProvider)
        {
            // The base constructor has already run with this argument by the time the check
            // happens. Only this service and the tick marks factory are checked; the event
            // aggregator, limits resolver and UI properties provider may be null and are passed on
            // as they are.
            if (hostActionNotificationService == null)
            {
                throw new ArgumentNullException(nameof(hostActionNotificationService));
            }

            // A gauge always needs tick mark settings, so a missing tick marks factory is rejected
            // at construction rather than when the first chart is created.
            if (tickMarksViewModelFactory == null)
            {
                throw new ArgumentNullException(nameof(tickMarksViewModelFactory));
            }

            this.eventAggregator = eventAggregator;
            HostActionNotificationService = hostActionNotificationService;
            this.tickMarksViewModelFactory = tickMarksViewModelFactory;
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
            // A new tick marks view model is made for each chart, so gauges never share tick mark
            // settings.
            var tickMarksViewModel = tickMarksViewModelFactory.Create();
            return new GaugeMeterChartViewModel(HostActionNotificationService, uidBaseNode, Logger, tickMarksViewModel, eventAggregator, limitsResolver, uiPropertiesProvider);
        }

        /// <summary>
        /// Creates the item view model.
        /// </summary>
        /// <param name="uidBaseNode">The uid base node.</param>
        /// <param name="uidChartContent">Chart content node.</param>
        /// <returns>Returns the chart view model.</returns>
        public override IItemViewModel CreateItemViewModel(IUidChart uidBaseNode, IUidChartContent uidChartContent)
        {
            // This overload builds the gauge from content the caller has already read, and also
            // gets its own tick marks view model.
            var tickMarksViewModel = tickMarksViewModelFactory.Create();
            return new GaugeMeterChartViewModel(HostActionNotificationService, uidBaseNode, uidChartContent, Logger, tickMarksViewModel, eventAggregator, limitsResolver, uiPropertiesProvider);
        }
    }
}
