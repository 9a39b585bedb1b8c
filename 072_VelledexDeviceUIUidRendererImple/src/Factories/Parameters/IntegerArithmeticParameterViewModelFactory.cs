/*
 * Creates view models for integer arithmetic parameters. It reads both VariableType and
 * ParameterNode from the specifier. It adds the registry, notification service, transfer callback,
 * vertical-layout flag and logger kept by the ParameterViewModelFactory base, along with this
 * subclass's own event aggregator.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class IntegerArithmeticParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// Held only here, since the base constructor has no aggregator parameter. Every view model
    /// this factory creates gets the one stored reference.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// Forwarding to the base reverses the final pair: the critical-window flag goes first and the
    /// logger second, as the base signature requires.
    /// </summary>
    public IntegerArithmeticParameterViewModelFactory(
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
      // The variable type is passed immediately before the node, and both come from the specifier,
      // so a null specifier throws NullReferenceException. A new view model is returned on each
      // call.
      return new IntegerArithmeticParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.VariableType, parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
