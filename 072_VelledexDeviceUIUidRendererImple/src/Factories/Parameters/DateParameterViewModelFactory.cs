/*
 * Supplies date parameter view models. Each call pairs the specifier's parameter node with the
 * shared services and flags stored by the ParameterViewModelFactory base. It also adds the event
 * aggregator this subclass keeps for itself.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class DateParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// Stored locally because the base constructor has no aggregator parameter. Every created view
    /// model gets this same reference.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// The base call puts the critical-parameter flag before the logger, the opposite of the order
    /// used in this constructor's own parameter list.
    /// </summary>
    public DateParameterViewModelFactory(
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
      // Every call allocates a new view model. ParameterNode is the only specifier value used, and
      // a null specifier raises NullReferenceException.
      return new DateParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
