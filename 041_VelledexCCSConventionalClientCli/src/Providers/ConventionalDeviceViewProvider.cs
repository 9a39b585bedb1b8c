/*
 * Non-edit counterpart of the edit-view provider. It accepts a ConventionalDeviceSpecifier, builds
 * a path ending in Current/NonEdit from its system identification, and calls the view factory
 * asynchronously. It then completes its own AsyncResult<IModel> with whatever view the factory
 * returns.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Conventional.Client.Client.Factories;
using Velledex.CCS.Conventional.Client.Client.Models;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Conventional.Client.Client.Providers
{
    /// <summary>
    /// ModelProviders create models on the client.
    /// </summary>
    public class ConventionalDeviceViewProvider : IModelProvider
    {
        private readonly IConventionalDeviceViewFactory viewFactory;

        /// <summary>
        /// A fresh single-entry list is built on each access.
        /// </summary>
        public virtual IEnumerable<Type> AllowedSpecifierTypes => new List<Type> { typeof(Specifiers.ConventionalDeviceSpecifier) };

        public virtual Type ProducibleModelType => typeof(IConventionalDeviceView);

        /// <summary>
        /// A missing factory is rejected at construction, so later calls can use viewFactory
        /// without checks.
        /// </summary>
        public ConventionalDeviceViewProvider(IConventionalDeviceViewFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory), "Must provide a valid factory");
            }

            viewFactory = factory;
        }

        /// <summary>
        /// Blocking-style entry point that pairs BeginCreate, with a no-op callback, with
        /// EndCreate.
        /// </summary>
        public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
        {
            var ar = BeginCreate(
                modelSpecifier,
                modelContext,
                asyncResult =>
                {
                },
                null);

            return EndCreate(ar);
        }

        public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state)
        {
            AsyncResult<IModel> ar = new AsyncResult<IModel>(callback, state);
            // A wrong specifier type, or null, throws InvalidOperationException synchronously from
            // BeginCreate.
            var specifier = modelSpecifier as Specifiers.ConventionalDeviceSpecifier;

            if (specifier == null)
            {
                throw new InvalidOperationException("conventionalDeviceSpecifier is needed to create this model");
            }

            // The path differs from the edit provider only in its final NonEdit segment.
            var path = $"/Objects/ConventionalDeviceSet/{specifier.SystemIdentification}/Current/NonEdit";

            viewFactory.BeginCreateConventionalDeviceView(
                path,
                modelContext,
                specifier.SystemIdentification,
                r =>
                {
                    // AsyncState holds the ar created above, which was handed to the factory as
                    // its state.
                    var result = (AsyncResult<IModel>)r.AsyncState;
                    var deviceView = this.viewFactory.EndCreateConventionalDeviceView(r);
                    result.SetAsCompleted(deviceView, null, true);
                },
                ar);

            return ar;
        }

        public IModel EndCreate(IAsyncResult ar)
        {
            return ((AsyncResult<IModel>)ar).EndInvoke();
        }
    }
}
