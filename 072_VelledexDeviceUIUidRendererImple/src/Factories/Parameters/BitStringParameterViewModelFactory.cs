/*
 * Produces the view model for a bit-string parameter. It draws the node from the given specifier
 * and pairs it with the shared services and flags kept by the ParameterViewModelFactory base. It
 * adds the event aggregator that this factory alone stores.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class BitStringParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// Kept here rather than in the base, since the base constructor takes no aggregator. All view
    /// models built by this factory share the same instance.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// The base receives isFromModifyCriticalParameterWindow ahead of logger, the reverse of this
    /// constructor's own parameter order.
    /// </summary>
    public BitStringParameterViewModelFactory(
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
      // Nothing is cached, so every call constructs another view model. A null specifier fails
      // with NullReferenceException when ParameterNode is read.
      return new BitStringParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
