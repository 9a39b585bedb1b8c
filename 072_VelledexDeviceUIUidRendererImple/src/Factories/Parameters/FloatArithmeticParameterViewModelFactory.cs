/*
 * Builds view models for float-valued arithmetic parameters. Both VariableType and ParameterNode
 * are taken from the specifier. They are joined with the inherited registry, notification service,
 * transfer callback, layout flag and logger, plus the event aggregator stored in this subclass.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class FloatArithmeticParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// The base never receives the aggregator, so this field holds it and passes the same reference
    /// to each created view model.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// The base call lists isFromModifyCriticalParameterWindow before logger, the reverse of this
    /// constructor's declaration order.
    /// </summary>
    public FloatArithmeticParameterViewModelFactory(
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
      // VariableType comes ahead of ParameterNode in the argument list; reading either from a null
      // specifier throws NullReferenceException. Every call builds another view model.
      return new FloatArithmeticParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.VariableType, parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
