/*
 * Creates a SubscriptionManagerUip for one system. The constructor validates and stores the
 * activity manager, subscription activity manager, child-subscription handler locator and trace,
 * and every manager built here shares them. Each call supplies the system id, the renderer's
 * context and the call context. Two managers created for the same system therefore share these
 * collaborators but not their contexts.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.UIPHosting;
using Fdi.Dtm.Ui;
using Fdi.Frame;

namespace Velledex.CCS.UipHosting.UipRenderer.Factories
{
    public class UipSubscriptionManagerFactory : ISubscriptionManagerFactory
    {
        private readonly IActivityManager _activityManager;
        private readonly ISubscriptionActivityManager _subscriptionActivityManager;
        private readonly SubscribeChildrenHandlerLocator _subscribeChildrenHandlerLocator;
        private readonly ITrace _trace;


        /// <summary>
        /// All four dependencies are required. The checks follow parameter order, so the first null
        /// argument is the one named in the exception.
        /// </summary>
        public UipSubscriptionManagerFactory(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, SubscribeChildrenHandlerLocator subscribeChildrenHandlerLocator, ITrace trace)
        {
            if (activityManager == null)
            {
                throw new ArgumentNullException("activityManager");
            }

            if (subscriptionActivityManager == null)
            {
                throw new ArgumentNullException("subscriptionActivityManager");
            }

            if (subscribeChildrenHandlerLocator == null)
            {
                throw new ArgumentNullException("subscribeChildrenHandlerLocator");
            }

            if (trace == null)
            {
                throw new ArgumentNullException("trace");
            }

            _activityManager = activityManager;
            _subscriptionActivityManager = subscriptionActivityManager;
            _subscribeChildrenHandlerLocator = subscribeChildrenHandlerLocator;
            _trace = trace;
        }

        /// <summary>
        /// The renderer context and call context pass through unchanged. The factory keeps no
        /// record of the managers it has created.
        /// </summary>
        public ISubscriptionManager Create(SystemId systemId, Context rendererContext, CallContext callContext)
        {
            return new SubscriptionManagerUip(systemId, rendererContext, _trace, _activityManager, _subscriptionActivityManager, callContext, _subscribeChildrenHandlerLocator);
        }
    }
}
