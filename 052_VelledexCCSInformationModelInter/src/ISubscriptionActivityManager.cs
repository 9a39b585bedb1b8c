/*
 * Declares Begin/End asynchronous pairs for subscribing and unsubscribing, each Begin taking a
 * specifier, completion callback and caller state, and each End taking that IAsyncResult back for
 * the typed result.
 */
using System;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

namespace Velledex.CCS.InformationModel.Interfaces
{
    public interface ISubscriptionActivityManager
    {
        IAsyncResult BeginSubscribe(SubscribeSpecifier subscribeSpecifier, AsyncCallback callback, object state);
        SubscribeResult EndSubscribe(IAsyncResult ar);
        IAsyncResult BeginUnsubscribe(UnsubscribeSpecifier unsubscribeSpecifier, AsyncCallback callback, object state);
        UnsubscribeResult EndUnsubscribe(IAsyncResult ar);
    }
}
