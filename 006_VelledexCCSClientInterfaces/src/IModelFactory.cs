namespace Velledex.CCS.Client.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base interface for a model factory.
    /// </summary>
    public interface IModelFactory
    {
        /// <summary>
        /// Registers a model provider for one or more required types.
        /// </summary>
        /// <param name="provider">A provider capable of producing a model of given types.</param>
        void RegisterProvider(IModelProvider provider);

        /// <summary>
        /// Re-registers a model provider for one or more required types.
        /// </summary>
        /// <param name="provider">A provider capable of producing a model of given types.</param>
        void ReRegisterProvider(IModelProvider provider);

        /// <summary>
        /// Gets an enumeration of the providers.
        /// </summary>
        /// <value>
        /// The providers.
        /// </value>
        IEnumerable<IModelProvider> Providers { get; }

        /// <summary>
        /// Retrieves the specified model.
        /// </summary>
        /// <param name="specifier">The specifier.</param>
        /// <param name="modelContext">The model context.</param>
        /// <returns>
        /// The model that matches the given specifier.
        /// </returns>
        /// <typeparam name="TModel">Type of model required.</typeparam>
        /// <typeparam name="TSpecifier">Type of specifier. Must be from same interface as model.</typeparam>
        TModel Create<TModel, TSpecifier>(
            TSpecifier specifier, IModelContext modelContext)
            where TModel : class, IModel
            where TSpecifier : IModelSpecifier;

        /// <summary>
        /// Initiates creation of a model via the asynchronous BeginCreate/EndCreate pattern.
        /// </summary>
        /// <typeparam name="TModel">The type of the model to create.</typeparam>
        /// <typeparam name="TSpecifier">Type of specifier. Must be from same interface as model.</typeparam>
        /// <param name="specifier">The specifier.</param>
        /// <param name="modelContext">The model context.</param>
        /// <param name="callback">The user callback.</param>
        /// <param name="state">User defined object.</param>
        /// <returns><see cref="IAsyncResult"/> object.</returns>
        IAsyncResult BeginCreate<TModel, TSpecifier>(
            TSpecifier specifier, IModelContext modelContext, AsyncCallback callback, object state)
            where TModel : class, IModel
            where TSpecifier : IModelSpecifier;

        /// <summary>
        /// Retrieve the result of a model creation initiated with BeginCreate.
        /// </summary>
        /// <typeparam name="TModel">The type of the model.</typeparam>
        /// <param name="ar">The AsyncCallback object obtained from <see cref="BeginCreate{TModel,TSpecifier}"/>.</param>
        /// <returns>The model created by BeginCreate/EndCreate</returns>
        TModel EndCreate<TModel>(IAsyncResult ar) where TModel : class, IModel;
    }
}
