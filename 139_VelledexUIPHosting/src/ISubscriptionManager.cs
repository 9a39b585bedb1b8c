using System;
using Fdi;
using Fdi.DeviceAccess;

namespace Velledex.UIPHosting
{
    /// <summary>
    /// Wraps the subscription calls of a device access thread in Begin/End asynchronous pairs. Each
    /// End method takes the IAsyncResult returned by its matching Begin method. The normal order is
    /// create a subscription, subscribe items to it, unsubscribe them, then delete the
    /// subscription; the subscription id returned by EndCreateSubscription is what the later calls
    /// take.
    /// </summary>
    public interface ISubscriptionManager
    {
        /// <summary>
        /// Proxy method for IOpenComThread interface BeginCreateSubscription method
        /// </summary>
        /// <param name="requestedUpdateRate">The requested publishing interval in number of milliseconds</param>
        /// <param name="dataChangeCallback">The delegate that will handle subscription publish data</param>
        /// <param name="callback">The asynchronous callback</param>
        /// <param name="asyncState">User State</param>
        /// <returns>The IAsyncResult object of the method</returns>
        IAsyncResult BeginCreateSubscription(uint requestedUpdateRate, DataChangeCallback dataChangeCallback, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Proxy method for IOpenComThread interface EndCreateSubscription method
        /// </summary>
        /// <param name="asyncResult">The asynchronous call result</param>
        /// <returns>The subscription Id</returns>
        SubscriptionId EndCreateSubscription(IAsyncResult asyncResult);

        /// <summary>
        /// Proxy method for IOpenComThread interface BeginSubscribe method
        /// </summary>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="monitoredItemsToAdd">The collection of monitored items to subscribe to</param>
        /// <param name="returnInnerErrorInfo">Flag to return inner error info</param>
        /// <param name="callback">The asynchronous callback</param>
        /// <param name="asyncState">User State</param>
        /// <returns>The IAsyncResult object of the method</returns>
        IAsyncResult BeginSubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemSpecifier> monitoredItemsToAdd, bool returnInnerErrorInfo, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Proxy method for IOpenComThread interface EndSubscribe method
        /// </summary>
        /// <param name="asyncResult">The asynchronous call result</param>
        /// <returns>The collection of subscribe result of every monitored item</returns>
        FdiList<SubscribeResult> EndSubscribe(IAsyncResult asyncResult);

        /// <summary>
        /// Proxy method for IOpenComThread interface BeginUnsubscribe method
        /// </summary>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="monitoredItemIds">The collection of monitored item identifier</param>
        /// <param name="callback">The asynchronous callback</param>
        /// <param name="asyncState">User State</param>
        /// <returns>The IAsyncResult object of the method</returns>
        IAsyncResult BeginUnsubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemId> monitoredItemIds, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Proxy method for IOpenComThread interface EndUnsubscribe method
        /// </summary>
        /// <param name="asyncResult">The asynchronous call result</param>
        /// <returns>The collection of unsubscribe result of every monitored item</returns>
        FdiList<UnsubscribeResult> EndUnsubscribe(IAsyncResult asyncResult);

        /// <summary>
        /// Proxy method for IOpenComThread interface BeginDeleteSubscription method
        /// </summary>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="callback">The asynchronous callback</param>
        /// <param name="asyncState">User State</param>
        /// <returns>The IAsyncResult object of the method</returns>
        IAsyncResult BeginDeleteSubscription(SubscriptionId subscriptionId, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Proxy method for IOpenComThread interface EndDeleteSubscription method
        /// </summary>
        /// <param name="asyncResult">The asynchronous call result</param>
        void EndDeleteSubscription(IAsyncResult asyncResult);

        /// <summary>
        /// This method will check for the subscription Identifier
        /// </summary>
        /// <param name="subscriptionId">Subscription Identifier</param>
        /// <returns>true if valid subscription Identifier</returns>
        bool IsValidSubscriptionId(SubscriptionId subscriptionId);
    }
}
