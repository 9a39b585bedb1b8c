using System;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
    /// <summary>
    /// The base View-Model Factory.
    /// </summary>
    public abstract class ParameterViewModelFactory : IItemViewModelFactory<IParameterInfoSpecifier>
    {
        /// <summary>
        /// Should be used for logging all errors or debug information, in the respective implementation.
        /// </summary>
        protected ILogger Logger;

        /// <summary>
        /// Registry Used for creating the AttributeViewModels for this ParamterViewModel.
        /// </summary>
        protected IAttributeViewModelFactoryRegistry AttributeViewModelFactoryRegistry;

        /// <summary>
        /// Callback for the Host, used in the IsMarkedForTransfer Feature.
        /// </summary>
        protected IActionNotificationService HostActionNotificationService;

        /// <summary>
        /// Callback from the parameterViewModels if they are checked or not.
        /// </summary>
        protected IIsMarkedForTransferParameterHostCallback IsMarkedForTransferParameterHostCallback;
        /// <summary>
        /// Passed to each parameter model so that values are laid out vertically.
        /// </summary>
        protected bool ShouldShowVerticalParameters;
        /// <summary>
        /// Passed on so that each parameter model knows it is shown from the modify critical
        /// parameter window.
        /// </summary>
        protected bool IsFromModifyCriticalParameterWindow;
        /// <summary>
        /// Abstract Factory Generation Method.
        /// </summary>
        /// <param name="parameterInfoSpec">contains the parameterNode and the group/child number</param>
        /// <returns>View-Model For the Parameter, Attribute or Group</returns>
        public abstract IItemViewModel CreateItemViewModel(IParameterInfoSpecifier parameterInfoSpec);

        /// <summary>
        /// Protected base constructor.
        /// </summary>
        /// <param name="attributeViewModelFactoryRegistry">The parent Registry used for creating the attributes.</param>
        /// <param name="hostActionNotificationService">Used for Displaying the Quick Editor Commands and also for initiating the Subwindow Launch.</param>
        /// <param name="isMarkedForTransferParameterHostCallback">Used for Displaying the IsMarkedForTransfer checkbox.</param>
        /// <param name="shouldShowVerticalParameters">Value Used for displaying the values in vertical manner.</param>
        /// <param name="logger">for logging exceptions.</param>
        protected ParameterViewModelFactory(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry, IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, bool shouldShowVerticalParameters, bool isFromModifyCriticalParameterWindow, ILogger logger)
        {
            // The registry, host notification service, logger and transfer callback must all be
            // non-null; the two flags have no constraint.
            if (null == attributeViewModelFactoryRegistry)
            {
                throw new ArgumentNullException("attributeViewModelFactoryRegistry");
            }

            if (null == hostActionNotificationService)
            {
                throw new ArgumentNullException("hostActionNotificationService");
            }

            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }

            if (null == isMarkedForTransferParameterHostCallback)
            {
                throw new ArgumentNullException("isMarkedForTransferParameterHostCallback");
            }

            AttributeViewModelFactoryRegistry = attributeViewModelFactoryRegistry;
            HostActionNotificationService = hostActionNotificationService;
            IsMarkedForTransferParameterHostCallback = isMarkedForTransferParameterHostCallback;
            ShouldShowVerticalParameters = shouldShowVerticalParameters;
            IsFromModifyCriticalParameterWindow = isFromModifyCriticalParameterWindow;
            Logger = logger;
        }
    }
}
