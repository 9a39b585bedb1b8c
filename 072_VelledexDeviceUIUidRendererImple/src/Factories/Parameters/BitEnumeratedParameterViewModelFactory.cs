/*
 * Builds the view model for one bit-enumerated parameter. Each call combines the parameter node
 * taken from the specifier with two sets of values: the services and display flags held by the
 * ParameterViewModelFactory base, and an event aggregator that only this subclass keeps.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class BitEnumeratedParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// The base constructor never receives this aggregator, so it is stored here and passed
    /// unchanged to every view model this factory creates.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// The logger and the critical-parameter flag change places on the way to the base, which takes
    /// the flag before the logger; swapping them in a later edit would still compile only if the
    /// types also matched.
    /// </summary>
    public BitEnumeratedParameterViewModelFactory(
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
      // Each call returns a new instance, with no caching. Only ParameterNode is read from the
      // specifier, so a null specifier throws NullReferenceException here.
      return new BitEnumeratedParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
