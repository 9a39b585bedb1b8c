/*
 * Contract for a component that lists the attributes it can subscribe to and subscribes or
 * unsubscribes a node asynchronously. Each operation is a Begin/End pair, and unsubscribe names a
 * single attribute.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Framework.Common;
using System;
using System.Collections.Generic;

public interface ISubscriptionProvider
{
    IEnumerable<string> GetSubscribableAttributes();

    IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeSpecifier, AsyncCallback callback, object state);

    /// <summary>
    /// Takes the IAsyncResult from BeginSubscribe. Subscribe reports a StatusEntry, while
    /// unsubscribe reports a StatusHolder.
    /// </summary>
    StatusEntry EndSubscribe(IAsyncResult asyncResult);

    IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState unsubscribeSpecifier, CallContext callContext, AsyncCallback callback, object state);

    StatusHolder EndUnsubscribe(IAsyncResult asyncResult);
}
