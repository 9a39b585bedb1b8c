/*
 * Creates a view model for a single bit parameter. It forwards the registry, notification service,
 * transfer callback, vertical-layout flag and logger inherited from ParameterViewModelFactory. It
 * also passes the event aggregator this subclass stores and the parameter node from the specifier.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class BitParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// The aggregator is held only in this subclass, because the base constructor's argument list
    /// does not include it.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// The last two values reach the base in reverse order, critical-parameter flag first and
    /// logger second, to match the base signature.
    /// </summary>
    public BitParameterViewModelFactory(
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
      // A fresh view model comes back on every call. Of the specifier, only ParameterNode is used,
      // and passing null makes that property read throw.
      return new BitParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
