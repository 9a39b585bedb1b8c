namespace Velledex.DeviceUI.UidRenderer.Common
{
    #region Usings

    using System;
    using System.Collections.Generic;
    
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;

    #endregion

    /// <summary>
    /// Template base class for ItemViewModelFactoryRegistry 
    /// </summary>
    /// <typeparam name="TKeyType">The Type of Key</typeparam>
    /// <typeparam name="TViewModelFactory">The Type of ItemViewModelFactory</typeparam>
    public abstract class ItemViewModelFactoryRegistryBase<TKeyType, TViewModelFactory> : IItemViewModelFactoryRegistry<TKeyType, TViewModelFactory>
    {
        #region Fields

        /// <summary>
        /// The logger
        /// </summary>
        protected readonly ILogger Logger;

        /// <summary>
        /// The item view model factories
        /// </summary>
        protected Dictionary<TKeyType, TViewModelFactory> ItemViewModelFactories = 
            new Dictionary<TKeyType, TViewModelFactory>();
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemViewModelFactoryRegistryBase{TKeyType, TViewModelFactory}"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <exception cref="System.ArgumentNullException">logger</exception>
        protected ItemViewModelFactoryRegistryBase(ILogger logger)
        {
            if (logger == null)
            {
                // Every registry needs a logger, so a missing one fails here at construction
                // rather than later.
                throw new ArgumentNullException("logger");
            }

            Logger = logger;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Registers the item view model factory.
        /// </summary>
        /// <param name="keyType">Type of the key.</param>
        /// <param name="itemViewModelFactory">The item view model factory.</param>
        /// <exception cref="System.ArgumentNullException">
        /// keyType
        /// or
        /// itemViewModelFactory
        /// </exception>
        public void RegisterItemViewModelFactory(TKeyType keyType, TViewModelFactory itemViewModelFactory)
        {
            // The key is not checked here; a null key makes Dictionary.Add throw
            // ArgumentNullException for a reference-type key.
            if (itemViewModelFactory == null)
            {
                throw new ArgumentNullException("itemViewModelFactory");
            }

            // Add throws ArgumentException when the key is already registered, so each key can be
            // registered only once. Re-registering with a different factory is not possible.
            ItemViewModelFactories.Add(keyType, itemViewModelFactory);
        }

        /// <summary>
        /// Gets the view model factory.
        /// </summary>
        /// <param name="key">The Key.</param>
        /// <returns>View Model Factory</returns>
        public virtual TViewModelFactory GetViewModelFactory(TKeyType key)
        {
            // An indexer lookup, so a key with no registered factory throws KeyNotFoundException
            // instead of returning null.
            return ItemViewModelFactories[key];
        }

        #endregion
    }
}
