using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Specifiers;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces
{
    /// <summary>
    /// This interface defines the
    /// public methods for the HART Modem PnP notifier.
    /// </summary>
    public interface IHartModemPlugNPlayNotifier
    {
        /// <summary>
        /// Open a PnP subscription
        /// </summary>
        SubscriptionId Subscribe(SubscribeToPnPEventNotificationSpecifier specifier);

        /// <summary>
        /// Method to Unsubscribe PnP subscription.
        /// </summary>
		void Unsubscribe(SubscriptionId subscriptionId);
    }
}
