/*
 * Holds a SubscriptionSpecifier handler together with one SubscriptionSpecifier payload.
 */
using System;

internal class CallbackHolderStatus
{
    public Action<SubscriptionSpecifier> Handler;

    public SubscriptionSpecifier Payload;
}
