/*
 * Builds view models for double-valued arithmetic parameters. Unlike the factories that pass only
 * the node, it reads both VariableType and ParameterNode from the specifier. It combines them with
 * the shared services and flags of the ParameterViewModelFactory base and with its own event
 * aggregator.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class DoubleArithmeticParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// The base constructor does not take an aggregator, so this class stores it and hands the same
    /// instance to every view model it creates.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// isFromModifyCriticalParameterWindow travels to the base ahead of logger, reversing the order
    /// in which this constructor declares them.
    /// </summary>
    public DoubleArithmeticParameterViewModelFactory(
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
      // VariableType goes in just before ParameterNode; both are read from the specifier, so a
      // null specifier throws before construction starts. Each call yields a new view model.
      return new DoubleArithmeticParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.VariableType, parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
