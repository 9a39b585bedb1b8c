using System;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Interfaces.Results;

namespace Velledex.CCS.InformationModel.Framework.Core.Subscription
{
    public interface ISubscriptionManager
    {
        /// <summary>
        /// Subscribes to a resource
        /// </summary>
        IAsyncResult BeginCreateSubscription(INode nodeToSubscribe, InternalSubscribeSpecifier subscribeSpecifier, AsyncCallback callback, Object state);

        /// <summary>
        /// Subscribes to a resource
        /// </summary>
        /// <returns>An instance of StatusSubscription</returns>
        StatusSubscription EndCreateSubscription(IAsyncResult asyncResult);

        /// <summary>
        /// Deletes a subscription
        /// </summary>
        /// <param name="subscriptionId">The Id of the subscription</param>
        IAsyncResult BeginDeleteSubscription(SubscriptionId subscriptionId, CallContext callContext, AsyncCallback callback, Object state);

        /// <summary>
        /// Deletes a subscription
        /// </summary>
        /// <returns>Returns instance of Status</returns>
        Status EndDeleteSubscription(IAsyncResult asyncResult);

        /// <summary>
        /// Inbound publish of attribute's data change, method call or config change
        /// </summary>
        void InboundPublish(NodeKey dataId, String language, ReadResult readResult);

        /// <summary>
        /// Gets the OutboundSubData for reconcile on the mapped device using the given dataId
        /// </summary>
        ISubscriptionSource GetOutboundSubDataForReconcile(NodeKey dataId);

        /// <summary>
        /// Called after OutboundSubData reconcile on the mapped device comppletes
        /// </summary>        
        void FinishOutboundSubDataReconcile(Status status, NodeKey dataId, ISubscriptionSource modifiedSubData);

        /// <summary>
        /// Gets the IConfigurationPublishing provider
        /// </summary>
        IConfigurationPublishing GetConfigurationPublishing();
    }
}
