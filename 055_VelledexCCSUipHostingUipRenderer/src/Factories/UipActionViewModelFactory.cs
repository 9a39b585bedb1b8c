/*
 * Base class for the factories that turn an action item and its handle into an action view model.
 * The constructor validates and stores the three services that every subclass forwards. Callers
 * use Create with untyped arguments through IUipActionViewModelFactory. Create checks that both
 * arguments match the TModel and TModelHandle types, casts them, and then hands them to the
 * subclass's HandleCreateUipActionViewModel.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;

namespace Velledex.CCS.UipHosting.UipRenderer.Factories
{
    public abstract class UipActionViewModelFactory<TModel, TModelHandle> : IUipActionViewModelFactory
    {
        /// <summary>
        /// These fields are protected so that subclasses can pass the same instances into each view
        /// model they create.
        /// </summary>
        protected readonly Dispatcher Dispatcher;
        protected readonly ILogger Logger;
        protected readonly IUipErrorCodeMessageService UipErrorCodeMessageService;


        protected UipActionViewModelFactory(Dispatcher dispatcher, ILogger logger, IUipErrorCodeMessageService uipErrorCodeMessageService)
        {
            // All three services are required. A null value fails here at construction time, not
            // later inside a view model.
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (uipErrorCodeMessageService == null)
            {
                throw new ArgumentNullException("uipErrorCodeMessageService");
            }

            Dispatcher = dispatcher;
            Logger = logger;
            UipErrorCodeMessageService = uipErrorCodeMessageService;
        }

        /// <summary>
        /// Subclasses implement this method. They receive arguments that are already type-checked
        /// and cast.
        /// </summary>
        public abstract IUipActionViewModel HandleCreateUipActionViewModel(TModel model,
            TModelHandle modelHandle, SystemId systemId, IUipInstanceId uipInstanceId, IUipErrorCallback uipErrorCallback);

        public IUipActionViewModel Create(object actionModel,object actionsModelHandle, SystemId systemId, IUipInstanceId uipInstanceId, IUipErrorCallback uipErrorCallback)
        {
            // An is-test is false for null, so a null model or handle throws ArgumentException
            // here as well. For example, passing a StandardActionItem to the application-specific
            // factory fails this check and never reaches the subclass.
            if (!(actionModel is TModel) || !(actionsModelHandle is TModelHandle))
            {
                throw new ArgumentException("Invalid argument Type!");
            }

            return HandleCreateUipActionViewModel((TModel)actionModel, (TModelHandle)actionsModelHandle, systemId, uipInstanceId, uipErrorCallback);
        }

    }
}
