/*
 * Creates a conventional device edit view and returns it only after the view's asynchronous
 * initialization has finished. The thirteen collaborators come in through the constructor and are
 * handed unchanged to every view built. BeginCreateConventionalDeviceEditView constructs the view,
 * starts its BeginInitialize, and returns its own AsyncResult. That AsyncResult is completed from
 * the initialization callback. EndCreateConventionalDeviceEditView reads the outcome back.
 * CreateConventionalDeviceEditView chains the two with an empty callback.
 */
using System;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Conventional.Client.Client.Models;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.Conventional.Client.Client.Factories
{
    /// <summary>
    /// IConventionalDeviceEditViewFactory
    /// </summary>
    public class ConventionalDeviceEditViewFactory : IConventionalDeviceEditViewFactory
    {
        /// <summary>
        /// These collaborators are never used by the factory itself; they exist only to be
        /// forwarded to each new view's constructor.
        /// </summary>
        readonly IActivityManager activityManager;
        readonly ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory;
        readonly IParameterFactory parameterFactory;
        readonly ILogger logger;
        readonly ISubscriptionActivityManager subscriptionActivityManager;
        readonly IBlockFactory blockFactory;
        readonly IBaseTFactory baseTFactory;
        readonly IUidResultConverter uidResultConverter;
        readonly IActionFactory actionFactory;
        readonly IImageFactory imageFactory;
        readonly IUnitRelationFactory unitRelationFactory;
        readonly IRefreshRelationFactory refreshRelationFactory;
        readonly IDdTemplateFactory ddTemplateFactory;

        /// <summary>
        /// No argument is null-checked here, so a null collaborator surfaces only later, inside the
        /// view. The parameter order differs from the view constructor's order, so match arguments
        /// by name when adding one.
        /// </summary>
        public ConventionalDeviceEditViewFactory(IActivityManager activityManager, ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory,
                                           IParameterFactory parameterFactory, IBlockFactory blockFactory,
                                           ILogger logger, ISubscriptionActivityManager subscriptionActivityManager,
                                           IBaseTFactory baseTFactory, IUidResultConverter uidResultConverter, IImageFactory imageFactory,
                                           IActionFactory actionFactory, IDdTemplateFactory ddTemplateFactory, IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory)
        {
            this.activityManager = activityManager;
            this.topLevelFunctionalGroupFactory = topLevelFunctionalGroupFactory;
            this.parameterFactory = parameterFactory;
            this.logger = logger;
            this.subscriptionActivityManager = subscriptionActivityManager;
            this.blockFactory = blockFactory;
            this.baseTFactory = baseTFactory;
            this.uidResultConverter = uidResultConverter;
            this.actionFactory = actionFactory;
            this.imageFactory = imageFactory;
            this.unitRelationFactory = unitRelationFactory;
            this.refreshRelationFactory = refreshRelationFactory;
            this.ddTemplateFactory = ddTemplateFactory;
        }

        /// <summary>
        /// Synchronous form: the empty callback ignores completion, and the result comes from
        /// EndCreateConventionalDeviceEditView on the returned handle.
        /// </summary>
        public IConventionalDeviceEditView CreateConventionalDeviceEditView(string systemIdentificationPath, IModelContext modelContext, SystemId systemId)
        {
            var ar = BeginCreateConventionalDeviceEditView(
                systemIdentificationPath,
                modelContext,
                systemId,
                asyncResult =>
                {
                },
                null);

            return EndCreateConventionalDeviceEditView(ar);
        }

        /// <summary>
        /// The caller's callback and state belong to the outer AsyncResult and are not passed to
        /// the view's initialization.
        /// </summary>
        public IAsyncResult BeginCreateConventionalDeviceEditView(string systemIdentificationPath, IModelContext modelContext, SystemId systemId, AsyncCallback callback, object state)
        {
            AsyncResult<IConventionalDeviceEditView> asyncResult = new AsyncResult<IConventionalDeviceEditView>(callback, state);
            // A fresh view is built on every call; nothing is cached or shared between calls.
            IConventionalDeviceEditView editView = new ConventionalDeviceEditView(systemIdentificationPath, activityManager, topLevelFunctionalGroupFactory, parameterFactory, blockFactory,
                                                          logger, subscriptionActivityManager, modelContext, baseTFactory, uidResultConverter, imageFactory, actionFactory, ddTemplateFactory, unitRelationFactory, refreshRelationFactory, systemId);

            // The tuple passed as state lets the initialization callback recover both the view and
            // the outer result from ar.AsyncState.
            editView.BeginInitialize(
                ar =>
                {
                    var result = (Tuple<IConventionalDeviceEditView, AsyncResult<IConventionalDeviceEditView>>)ar.AsyncState;
                    // A false result from EndInitialize does not raise an error; the outer result
                    // is completed with null instead.
                    if (result.Item1.EndInitialize(ar))
                    {
                        result.Item2.SetAsCompleted(result.Item1, null, false);
                    }
                    else
                    {
                        // Callers therefore receive null, not an exception, when initialization
                        // reports failure, and must check for it.
                        result.Item2.SetAsCompleted(null, null, false);
                    }
                },
                new Tuple<IConventionalDeviceEditView, AsyncResult<IConventionalDeviceEditView>>(editView, asyncResult));

            // This may be returned before initialization completes; the result is available
            // through EndCreateConventionalDeviceEditView.
            return asyncResult;
        }

        public IConventionalDeviceEditView EndCreateConventionalDeviceEditView(IAsyncResult ar)
        {
            // The cast only accepts handles produced by BeginCreateConventionalDeviceEditView; any
            // other IAsyncResult throws InvalidCastException.
            return ((AsyncResult<IConventionalDeviceEditView>)ar).EndInvoke();
        }
    }
}
