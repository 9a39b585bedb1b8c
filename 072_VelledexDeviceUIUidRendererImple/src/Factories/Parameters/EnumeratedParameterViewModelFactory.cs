/*
 * Creates enumerated parameter view models. The parameter node comes from the specifier, combined
 * with the shared services and flags held by the ParameterViewModelFactory base and with the event
 * aggregator this class keeps for itself.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class EnumeratedParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// Stored here since the base constructor is not passed an aggregator. Every view model this
    /// factory creates gets the same instance.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// When forwarding to the base, the logger and the critical-window flag swap places: the base
    /// takes the flag first, then the logger.
    /// </summary>
    public EnumeratedParameterViewModelFactory(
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
      // Nothing is cached, so each call returns a distinct view model. Only ParameterNode is read,
      // and a null specifier throws at that read.
      return new EnumeratedParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
