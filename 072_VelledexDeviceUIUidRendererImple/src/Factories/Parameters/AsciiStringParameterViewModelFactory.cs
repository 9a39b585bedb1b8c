/*
 * Produces view models for ASCII string parameters, reusing the dependencies validated and stored
 * by the ParameterViewModelFactory base and adding an event aggregator.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
    public class AsciiStringParameterViewModelFactory : ParameterViewModelFactory
    {
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The base constructor throws ArgumentNullException for a null registry, notification
        /// service, transfer callback or logger; only the event aggregator is stored here, and it
        /// is not checked.
        /// </summary>
        public AsciiStringParameterViewModelFactory(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry, IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, bool shouldShowVerticalParameters, ILogger logger, IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
            : base(attributeViewModelFactoryRegistry, hostActionNotificationService, isMarkedForTransferParameterHostCallback, shouldShowVerticalParameters, isFromModifyCriticalParameterWindow, logger)
        {
            _eventAggregator = eventAggregator;
        }

        public override IItemViewModel CreateItemViewModel(IParameterInfoSpecifier parameterInfoSpec)
        {
            // Only the ParameterNode of the specifier is passed on, so a null specifier throws
            // NullReferenceException before any view model is built.
            return new AsciiStringParameterViewModel(AttributeViewModelFactoryRegistry, HostActionNotificationService , IsMarkedForTransferParameterHostCallback, parameterInfoSpec.ParameterNode, ShouldShowVerticalParameters, Logger,_eventAggregator, IsFromModifyCriticalParameterWindow);
        }
    }
}
