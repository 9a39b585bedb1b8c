namespace Velledex.CCS.Client.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base interface for a model provider.
    /// </summary>
    public interface IModelProvider
    {
        /// <summary>
        /// Gets an enumeration holding the allowed specifier types.
        /// </summary>
        /// <value>
        /// The specifier types.
        /// </value>
        IEnumerable<Type> AllowedSpecifierTypes { get; }

        /// <summary>
        /// Gets the type of the model.
        /// </summary>
        /// <value>
        /// The type of the model.
        /// </value>
        Type ProducibleModelType { get; }

        /// <summary>
        /// Retrieves the specified model.
        /// </summary>
        /// <param name="modelSpecifier">The specifier.</param>
        /// <param name="modelContext">The model context.</param>
        /// <returns>The model that matches the given specifier.</returns>
        IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext);

        /// <summary>
        /// Begins the create.
        /// </summary>
        /// <param name="modelSpecifier">The model specifier.</param>
        /// <param name="modelContext">The model context.</param>
        /// <param name="callback">The user callback.</param>
        /// <param name="state">User defined object.</param>
        /// <returns><see cref="IAsyncResult"/></returns>
        IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state);

        /// <summary>
        /// Ends the create.
        /// </summary>
        /// <param name="ar">The a sync result.</param>
        /// <returns>Model.</returns>
        IModel EndCreate(IAsyncResult ar);
    }
}
