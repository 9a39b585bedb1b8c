/*
 * Creates the view model for a date-and-time parameter. It passes on the inherited registry,
 * notification service, transfer callback, vertical-layout flag and logger from
 * ParameterViewModelFactory. It adds this class's own event aggregator and the node read from the
 * specifier.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class DateTimeParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// Held by this subclass alone; the base constructor is not given the aggregator, and each view
    /// model produced here shares it.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// Forwarding to the base swaps the last two values: the base expects the critical-window flag
    /// first and the logger second.
    /// </summary>
    public DateTimeParameterViewModelFactory(
      IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry,
      IActionNotificationService hostActionNotificationService,
      IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
      bool shouldShowVerticalParameters,
      ILogger logger, IEventAggregator eventAggregator,
      bool isFromModifyCriticalParameterWindow)
      : base(attributeViewModelFactoryRegistry, hostActionNotificationService, isMarkedForTransferParameterHostCallback, shouldShowVerticalParameters, isFromModifyCriticalParameterWindow, logger)
    {
      _eventAggregator = eventAggregator;
    }

    public override IItemViewModel CreateItemViewModel(IParameterInfoSpecifier parameterInfoSpec)
    {
      // No instance is reused, since each call constructs a new one. Reading ParameterNode from a
      // null specifier throws NullReferenceException.
      return new DateTimeParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
