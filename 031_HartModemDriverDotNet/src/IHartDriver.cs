using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Specifiers;

/// <summary>
/// The plug-and-play side of the HART kernel driver: subscriptions to COM port arrival and removal.
/// </summary>
internal interface IHartDriver
{
    SubscriptionId Subscribe(SubscribeToPnPEventNotificationSpecifier specifier, NotificationOptions options);

    void Unsubscribe(SubscriptionId subscriptionId);
}
