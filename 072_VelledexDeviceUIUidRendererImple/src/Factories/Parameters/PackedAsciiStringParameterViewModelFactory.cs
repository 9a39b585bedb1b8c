/*
 * Produces packed-ASCII string parameter view models. Each receives the specifier's parameter
 * node, the inherited registry, notification service, transfer callback, layout flag and logger,
 * and the event aggregator stored only in this subclass.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class PackedAsciiStringParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// Stored locally because the base signature omits the aggregator. All view models this factory
    /// builds share this one reference.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// The logger and the critical-parameter flag reach the base in swapped order, with the flag
    /// first, because that is the order the base constructor declares.
    /// </summary>
    public PackedAsciiStringParameterViewModelFactory(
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
      // A distinct view model is created per call. The specifier contributes only ParameterNode,
      // so passing null throws NullReferenceException on that property access.
      return new PackedAsciiStringParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
