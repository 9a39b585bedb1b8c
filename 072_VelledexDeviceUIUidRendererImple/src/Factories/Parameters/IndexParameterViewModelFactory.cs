/*
 * Supplies index parameter view models. Each one gets the parameter node from the specifier, the
 * shared services and display flags of the ParameterViewModelFactory base, and the event
 * aggregator that only this class holds.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class IndexParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// The aggregator lives in this subclass because the base constructor takes none. Each view
    /// model built here receives this same instance.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// The base receives the critical-parameter flag ahead of the logger, swapping the order this
    /// constructor uses for them.
    /// </summary>
    public IndexParameterViewModelFactory(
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
      // Every call constructs a new view model without reuse. ParameterNode is the sole specifier
      // value read, so a null specifier throws there.
      return new IndexParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode,  ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
