/// <summary>
/// One subscription as the subscription registry keeps it: releasing it publishes to the subscriber.
/// </summary>
public interface ISubscriptionHandle
{
    /// <summary>
    /// Gets what the subscription reports back to (its id, publisher and publish state).
    /// </summary>
    SubscriptionContext Callback();

    /// <summary>
    /// Publishes to the subscriber that what it subscribed to changed.
    /// </summary>
    void Release();
}
