/*
 * Turns a parameter specifier into a Boolean parameter view model. The node comes from the
 * specifier, while the registry, notification service, transfer callback, layout flag and logger
 * come from the ParameterViewModelFactory base. The event aggregator comes from this class.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class BooleanParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// Only this subclass holds the aggregator, since the base constructor does not accept one. The
    /// same instance goes into each view model created here.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// The critical-window flag is handed to the base before the logger, although this constructor
    /// lists the logger first.
    /// </summary>
    public BooleanParameterViewModelFactory(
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
      // Builds a separate view model per call. The specifier contributes just its ParameterNode,
      // and a null specifier throws at that read.
      return new BooleanParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
