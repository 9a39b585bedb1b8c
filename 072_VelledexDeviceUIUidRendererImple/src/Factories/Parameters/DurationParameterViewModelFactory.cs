/*
 * Produces the view model for a duration parameter. It takes the specifier's parameter node and
 * adds the registry, notification service, transfer callback, layout flag and logger inherited
 * from ParameterViewModelFactory. It also adds the event aggregator that only this subclass
 * stores.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class DurationParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// Kept in this class because the base signature has no place for it. All view models from this
    /// factory receive the one stored aggregator.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// The base is called with the critical-parameter flag before the logger, although this
    /// constructor's callers pass the logger first.
    /// </summary>
    public DurationParameterViewModelFactory(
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
      // A new view model is built on each call. The specifier supplies only ParameterNode, and a
      // null specifier throws NullReferenceException on that access.
      return new DurationParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
