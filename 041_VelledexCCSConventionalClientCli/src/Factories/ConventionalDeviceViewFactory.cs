/*
 * Builds conventional device views asynchronously. Begin constructs a ConventionalDeviceView from
 * the injected factories plus the caller's path, model context and system id, starts its
 * initialization, and returns an AsyncResult that OnViewInitialized completes later. The view and
 * that AsyncResult travel together as the state of the initialization call, so the one shared
 * callback can finish the right result. A view whose initialization reports failure completes the
 * result with null, not with the view. Create is Begin with an empty callback followed directly by
 * End.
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
    public class ConventionalDeviceViewFactory : IConventionalDeviceViewFactory 
    {
        /// <summary>
        /// Collaborators shared by every view this factory builds; they are only passed on into
        /// each new view, so the factory holds no per-view state.
        /// </summary>
        private readonly IActivityManager activityManager;
        private readonly ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory;
        private readonly IParameterFactory parameterFactory;
        private readonly ILogger logger;
        private readonly ISubscriptionActivityManager subscriptionActivityManager;
        private readonly IBlockFactory blockFactory;
        private readonly IBaseTFactory baseTFactory;
        private readonly IUidResultConverter uidResultConverter;
        private readonly IActionFactory actionFactory;
        private readonly IImageFactory imageFactory;
        private readonly IUnitRelationFactory unitRelationFactory;
        private readonly IRefreshRelationFactory refreshRelationFactory;
        private readonly IDdTemplateFactory ddTemplateFactory;

        /// <summary>
        /// Stores each dependency as given; the bootstrapper supplies them from a FactoryCollection
        /// in this same parameter order.
        /// </summary>
        public ConventionalDeviceViewFactory(
            IActivityManager activityManager,
            ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory,
            IParameterFactory parameterFactory,
            IBlockFactory blockFactory,
            ILogger logger,
            ISubscriptionActivityManager subscriptionActivityManager,
            IBaseTFactory baseTFactory,
            IUidResultConverter uidResultConverter,
            IImageFactory imageFactory,
            IActionFactory actionFactory,
            IDdTemplateFactory ddTemplateFactory,
            IUnitRelationFactory unitRelationFactory,
            IRefreshRelationFactory refreshRelationFactory)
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

        #region IConventionalDeviceViewFactory Members

        public IConventionalDeviceView CreateConventionalDeviceView(
            string systemIdentificationPath,
            IModelContext modelContext,
            SystemId systemId) 
        {
            // The empty callback and null state mean the synchronous caller gets the view only
            // through End, not through a callback.
            var ar = BeginCreateConventionalDeviceView(
                systemIdentificationPath,
                modelContext,
                systemId,
                delegate { }, 
                null);
            return EndCreateConventionalDeviceView(ar);
        }

        public IAsyncResult BeginCreateConventionalDeviceView(
            string systemIdentificationPath,
            IModelContext modelContext,
            SystemId systemId,
            AsyncCallback callback, 
            object state) 
        {
            // Created before the view with the caller's own callback and state; it is completed
            // later in OnViewInitialized, not here.
            var result = new AsyncResult<IConventionalDeviceView>(callback, state);

            // A fresh view per call: path, model context and system id vary per request, while
            // every other argument comes from the shared fields.
            var conventionalDeviceView = new ConventionalDeviceView(
                systemIdentificationPath,
                this.activityManager,
                this.topLevelFunctionalGroupFactory,
                this.parameterFactory,
                this.blockFactory,
                this.logger,
                this.subscriptionActivityManager,
                modelContext,
                this.baseTFactory,
                this.uidResultConverter,
                this.imageFactory,
                this.actionFactory,
                this.ddTemplateFactory,
                this.unitRelationFactory,
                this.refreshRelationFactory,
                systemId);
            // The tuple is the initialization's state because OnViewInitialized is one instance
            // method serving all calls and needs both this view and this call's result.
            conventionalDeviceView.BeginInitialize(
                this.OnViewInitialized,
                new Tuple<IConventionalDeviceView, AsyncResult<IConventionalDeviceView>>(
                    conventionalDeviceView,
                    result));

            // Returned at once, so initialization may still be running when the caller receives
            // it.
            return result;
        }

        private void OnViewInitialized(IAsyncResult ar)
        {

            // The cast holds only for results of the BeginInitialize call above, whose state is
            // that tuple; any other state would throw InvalidCastException.
            var viewAndResult = 
            (Tuple<IConventionalDeviceView, AsyncResult<IConventionalDeviceView>>)ar.AsyncState;
            // EndInitialize yields a bool: true completes the caller's result with the view, false
            // completes it with null, so users of End or Create must check for null.
            if (viewAndResult.Item1.EndInitialize(ar))
            {
                viewAndResult.Item2.SetAsCompleted(viewAndResult.Item1, null, false);
            }
            else
            {
                viewAndResult.Item2.SetAsCompleted(null, null, false);
            }
        }

        public IConventionalDeviceView EndCreateConventionalDeviceView(IAsyncResult ar) 
        {
            // The cast requires the IAsyncResult that Begin returned; one from any other source
            // throws InvalidCastException.
            return ((AsyncResult<IConventionalDeviceView>)ar).EndInvoke();
        }

        #endregion
    }
}
