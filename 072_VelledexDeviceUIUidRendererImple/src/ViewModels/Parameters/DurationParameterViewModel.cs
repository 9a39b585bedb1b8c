using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// Duration parameter; it adds nothing of its own, so masks and format conversion come entirely
    /// from TimeParameterViewModel, unlike DateTimeParameterViewModel, which overrides them.
    /// </summary>
    public class DurationParameterViewModel : TimeParameterViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DurationParameterViewModel" /> class.
        /// </summary>
        /// <param name="attributeFactoryRegistry">Attribute Factory.</param>
        /// <param name="hostActionNotificationService">Notification service for the host.</param>
        /// <param name="isMarkedForTransferParameterHostCallback">Is marked for transfer parameter host callback.</param>
        /// <param name="uid">The Parameter.</param>
        /// <param name="shouldShowVerticalParameters">If set to <c>true</c> always show vertical parameters. Defaults to <c>false</c>.</param>
        /// <param name="logger">An Ilogger implementation for logging errors.</param>
        /// <param name="eventAggregator">Event aggregator.</param>
        /// <param name="isFromModifyCriticalParameterWindow">true: if parameter is from modify critical parameters window; otherwise false</param>
        public DurationParameterViewModel(
            IAttributeViewModelFactoryRegistry attributeFactoryRegistry,
            IActionNotificationService hostActionNotificationService,
            IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
            IParameterBase uid,
            bool shouldShowVerticalParameters,
            ILogger logger,
            IEventAggregator eventAggregator,
            bool isFromModifyCriticalParameterWindow
        )
            : base(
                attributeFactoryRegistry,
                hostActionNotificationService,
                isMarkedForTransferParameterHostCallback,
                uid,
                shouldShowVerticalParameters,
                logger,
                eventAggregator,
                isFromModifyCriticalParameterWindow
            )
        {
        }
    }
}
