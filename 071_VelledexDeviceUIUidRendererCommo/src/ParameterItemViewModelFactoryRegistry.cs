using System.Diagnostics.CodeAnalysis;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// A factory registry with the IItemViewModelFactory associated with VariableType enum keys that were found through
    /// reflection.
    /// </summary>
    public class ParameterItemViewModelFactoryRegistry : ItemViewModelFactoryRegistryBase<VariableTypeEnum, IItemViewModelFactory<IParameterInfoSpecifier>>
    {
        #region Public Methods

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="logger">Reference to the logging framework</param>
        public ParameterItemViewModelFactoryRegistry(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        ///  Returns the corresponding factory registered in the registry
        /// </summary>
        /// <param name="key">Key to the item</param>
        /// <returns>Corresponding factory if the key is valid</returns>
        public override IItemViewModelFactory<IParameterInfoSpecifier> GetViewModelFactory(VariableTypeEnum key)
        {
            // ItemViewModelFactories is indexed directly, so a VariableType with no registered
            // factory is not mapped to null here; the lookup failure from the base collection
            // reaches the caller, including CreateParameterViewModel.
            return this.ItemViewModelFactories[key];
        }

        #endregion Public Methods
    }
}
