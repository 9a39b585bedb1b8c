namespace Velledex.DeviceUI.UidRenderer.Common
{
    #region Usings

    using System;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    #endregion

    /// <summary>
    /// The UID Item View Model Factory Registry
    /// </summary>
    public class ItemViewModelFactoryRegistry
    : ItemViewModelFactoryRegistryBase<Type, IItemViewModelFactory<IUidBase>>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemViewModelFactoryRegistry"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public ItemViewModelFactoryRegistry(ILogger logger) : base(logger)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the view model factory.
        /// </summary>
        /// <param name="key">The Type of UidBase object.</param>
        /// <returns>The view model factory for items of the given type</returns>
        public override IItemViewModelFactory<IUidBase> GetViewModelFactory(Type key)
        {
            // The key is matched by exact Type, so callers must pass the interface type used at
            // registration, not the runtime type of the item. An unregistered key throws
            // KeyNotFoundException.
            return ItemViewModelFactories[key];
        }

        #endregion
    }
}
