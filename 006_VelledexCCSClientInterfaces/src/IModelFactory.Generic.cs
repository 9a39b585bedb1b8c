namespace Velledex.CCS.Client.Interfaces
{
    using System;

    /// <summary>
    /// Base interface for a model factory.
    /// </summary>
    public interface IModelFactory<TModel> where TModel : class
    {
        /// <summary>
        /// Retrieves the specified model.
        /// </summary>
        /// <param name="specifier">The specifier.</param>
        /// <param name="modelContext">The model context.</param>
        /// <returns>
        /// The model that matches the given specifier.
        /// </returns>
        /// <typeparam name="TSpecifier">Type of specifier. Must be from same interface as model.</typeparam>
        TModel Create<TSpecifier>(
            TSpecifier specifier, IModelContext modelContext);
    }
}
