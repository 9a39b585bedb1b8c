/*
 * Builds the view model for an octet parameter. It combines the node taken from the specifier with
 * the shared services and flags stored by the ParameterViewModelFactory base. It also adds the
 * event aggregator that this factory alone retains.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
  public class OctetParameterViewModelFactory : ParameterViewModelFactory
  {
    /// <summary>
    /// The base constructor does not accept an aggregator, so it is kept here. The same instance is
    /// passed to every octet view model created.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// The base gets isFromModifyCriticalParameterWindow before logger, which is the opposite of
    /// the order in this constructor's parameter list.
    /// </summary>
    public OctetParameterViewModelFactory(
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
      // Each call makes a new view model; none is cached. Only ParameterNode is read from the
      // specifier, and a null specifier raises NullReferenceException.
      return new OctetParameterViewModel(
        AttributeViewModelFactoryRegistry,
        HostActionNotificationService,
        IsMarkedForTransferParameterHostCallback,
        parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger, _eventAggregator, IsFromModifyCriticalParameterWindow);
    }
  }
}
