/// <summary>
/// Creates subscription listeners.
/// </summary>
public interface ISubscriptionListenerFactory
{
    /// <summary>
    /// Creates a listener bound to the given subscription.
    /// </summary>
    ISubscriptionListener CreateListener(SubscriptionInfo subscription);
}
