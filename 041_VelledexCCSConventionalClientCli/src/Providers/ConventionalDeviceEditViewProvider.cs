/*
 * Exposes the edit-view factory through the IModelProvider contract. Only a
 * ConventionalDeviceSpecifier is accepted. Its system identification is used both to build the
 * object path ending in Current/Edit and as the system id given to the factory. The factory's
 * asynchronous result is rewrapped as an AsyncResult<IModel> and completed from the factory
 * callback.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Conventional.Client.Client.Factories;
using Velledex.CCS.Conventional.Client.Client.Models;

namespace Velledex.CCS.Conventional.Client.Client.Providers
{
    /// <summary>
    /// ModelProviders create models on the client.
    /// </summary>
    public class ConventionalDeviceEditViewProvider : IModelProvider
    {
        private readonly IConventionalDeviceEditViewFactory editViewFactory;

        /// <summary>
        /// A new list is created on every read; it advertises the one accepted specifier type.
        /// </summary>
        public virtual IEnumerable<Type> AllowedSpecifierTypes => new List<Type> { typeof(Specifiers.ConventionalDeviceSpecifier) };

        public virtual Type ProducibleModelType => typeof(IConventionalDeviceEditView);

        public ConventionalDeviceEditViewProvider(IConventionalDeviceEditViewFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory), "Must provide a valid factory");
            }

            editViewFactory = factory;
        }

        /// <summary>
        /// Synchronous wrapper that passes an empty callback and relies on EndCreate for the model.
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
            // A null specifier, or one of any other type, fails this cast. That throws from
            // BeginCreate itself, before the factory runs or any callback fires.
            var specifier = modelSpecifier as Specifiers.ConventionalDeviceSpecifier;

            if (specifier == null)
            {
                throw new InvalidOperationException("conventionalDeviceSpecifier is needed to create this model");
            }

            // The system identification is interpolated in its string form between
            // ConventionalDeviceSet and Current/Edit.
            var path = $"/Objects/ConventionalDeviceSet/{specifier.SystemIdentification}/Current/Edit";

            editViewFactory.BeginCreateConventionalDeviceEditView(
                path,
                modelContext,
                specifier.SystemIdentification,
                r =>
                {
                    // The outer AsyncResult was passed as the factory's state, so it is recovered
                    // here rather than captured.
                    var result = (AsyncResult<IModel>)r.AsyncState;
                    // This may be null when view initialization failed; that null is passed on as
                    // the model.
                    var deviceView = this.editViewFactory.EndCreateConventionalDeviceEditView(r);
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
