/*
 * Serves as the shared base for factories that turn a chart node into an item view model. It holds
 * the logger, host action notification service, limits resolver and UI properties provider for
 * derived factories, which supply both creation overloads, with or without a separate chart
 * content object.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Charts
{
    public abstract class ChartViewModelFactory : IItemViewModelFactory<IUidChart>
    {
        protected readonly ILogger Logger;
        protected IActionNotificationService HostActionNotificationService;
        protected readonly ILimitsResolver LimitsResolver;
        protected readonly IUiPropertiesProvider UiPropertiesProvider;

        protected ChartViewModelFactory(IActionNotificationService hostActionNotificationService,
            ILogger logger,
            ILimitsResolver limitsResolver,
            IUiPropertiesProvider uiPropertiesProvider)
        {
            // A null notification service or logger throws before any field is assigned, so a
            // half-built factory is never returned.
            if (hostActionNotificationService == null)
            {
                throw new ArgumentNullException("hostActionNotificationService");
            }

            if (null == logger)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            HostActionNotificationService = hostActionNotificationService;
            Logger = logger;
            LimitsResolver = limitsResolver;
            UiPropertiesProvider = uiPropertiesProvider;
        }

        public abstract IItemViewModel CreateItemViewModel(IUidChart uidModel);

        /// <summary>
        /// This overload lets a caller pass chart content alongside the chart node; how the two are
        /// combined is up to the subclass.
        /// </summary>
        public abstract IItemViewModel CreateItemViewModel(IUidChart uidModel, IUidChartContent uidChartContent);
    }
}
