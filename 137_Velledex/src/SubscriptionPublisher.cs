/*
 * Releases one subscription by building a publish result from the stored context's id and state,
 * plus a freshly created status, and passing it to the context's publisher.
 */
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Fdi.Core;

public class SubscriptionPublisher : ISubscriptionHandle
{
    private SubscriptionContext _callback;

    public SubscriptionPublisher(SubscriptionContext callback)
    {
        SetCallback(callback);
    }

    public SubscriptionContext Callback()
    {
        return _callback;
    }

    private void SetCallback(SubscriptionContext callback)
    {
        _callback = callback;
    }

    public void Release()
    {
        var status = new ConfigurationStatus();

        var publishResult = new PublishResult
        {
            Status           = status,
            SubscriptionId   = Callback().GetSubscriptionId(),
            PublishState     = Callback().GetPublishState(),
        };

        // The publisher is read from the context only at release time, and each call to Release
        // publishes again.
        Callback().GetPublisher().Publish(publishResult);
    }
}
