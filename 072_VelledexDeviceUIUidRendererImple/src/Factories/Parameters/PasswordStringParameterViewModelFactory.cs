/*
 * Creates the view model for a password string parameter. It reads the parameter node from the
 * specifier and pairs it with the shared services and display flags of the
 * ParameterViewModelFactory base. It also passes the event aggregator that only this class keeps.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class PasswordStringParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// The base constructor receives no aggregator, so this subclass holds it and hands the same
    /// instance to every password view model it produces.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// In the base call the critical-window flag precedes the logger, reversing the order in which
    /// this constructor takes them.
    /// </summary>
    public PasswordStringParameterViewModelFactory(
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
      // Nothing is reused, so every call constructs a new view model. ParameterNode is the only
      // specifier value read, and a null specifier throws at that read.
      return new PasswordStringParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
