/*
 * Builds a parameter view model for a UID node. It reads the node's "VariableType" attribute, uses
 * that value as the key into the injected factory registry, and has the selected factory create
 * the item from a ParameterInfoSpecifier that carries both the type and the node. A node whose
 * attribute read fails or yields no value gets null instead of a view model.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// View model factory implementation.
    /// </summary>
    public class ParameterViewModelFactory : IParameterViewModelFactory
    {
        #region Private Properties

        /// <summary>
        /// Parameter View Model factory registry.
        /// </summary>
        private ItemViewModelFactoryRegistryBase<VariableTypeEnum, IItemViewModelFactory<IParameterInfoSpecifier>> parameterViewModelFactoryRegistry;

        /// <summary>
        /// Logger
        /// </summary>
        private ILogger logger = null;

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="logger">Reference to the logging framework</param>
        /// <param name="parameterViewModelFactoryRegistry">The factory registry.</param>
        public ParameterViewModelFactory(ILogger logger, ItemViewModelFactoryRegistryBase<VariableTypeEnum, IItemViewModelFactory<IParameterInfoSpecifier>> parameterViewModelFactoryRegistry)
        {
            // Both dependencies are checked before either field is set, so a failed construction
            // never leaves a half-wired factory.
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            if (parameterViewModelFactoryRegistry == null)
                throw new ArgumentNullException(nameof(parameterViewModelFactoryRegistry));

            this.parameterViewModelFactoryRegistry = parameterViewModelFactoryRegistry;
            this.logger = logger;
        }

        /// <summary>
        /// API to create parameter view model.
        /// </summary>
        /// <param name="uid">The UID node.</param>
        /// <returns>
        /// Instance of the view model.
        /// </returns>
        public IParameterViewModel CreateParameterViewModel(IParameterBase uid)
        {
            IParameterViewModel parameterViewModel = null;

            if (uid == null)
                throw new ArgumentException("uid is NULL!");

            // The cast means a node that does not also implement IBaseNode fails with
            // InvalidCastException before any attribute is read.
            SingleResult<AttributeValue> variableTypeAttribute = ((IBaseNode)uid).GetAttribute("VariableType");

            ParameterInfoSpecifier infoProvider;

            // The three checks together guard the unboxing cast below. A failed status, missing
            // data or a null value leaves parameterViewModel null, so callers must handle a null
            // return rather than expect an exception.
            if (variableTypeAttribute.Status.IsSuccessful && variableTypeAttribute.Data != null && variableTypeAttribute.Data.Value != null)
            {
                // Create ParameterInfoProvider.
                VariableTypeEnum type = (VariableTypeEnum)variableTypeAttribute.Data.Value;
                // The type travels with the node so the chosen factory does not have to read the
                // attribute again.
                infoProvider = new ParameterInfoSpecifier()
                {
                    VariableType = type,
                    ParameterNode = uid,
                };
                // The attribute value picks the factory, and the factory's output is cast to
                // IParameterViewModel. A factory that returns any other item type causes
                // InvalidCastException here.
                parameterViewModel = (IParameterViewModel)this.parameterViewModelFactoryRegistry.GetViewModelFactory(type).CreateItemViewModel(infoProvider);
            }

            return parameterViewModel;
        }

        #endregion Public Methods

        #region Finalizer(Destructor)
        /// <summary>
        /// Destructor
        /// </summary>
        ~ParameterViewModelFactory()
        {
            parameterViewModelFactoryRegistry = null;
            logger = null;
        }

        #endregion Finalizer(Destructor)
    }
}
