/*
 * Holds the values one subscription carries until it is released: its id, a revision number, the
 * publisher that receives results and an opaque caller state object. Each value sits in a plain
 * field with a getter and setter, so any holder can replace it after construction.
 */
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces;

public class SubscriptionContext
{
    private SubscriptionId           _subscriptionId;
    private uint                     _revision;
    private IConfigurationPublishing _publisher;
    /// <summary>
    /// Opaque to this class; the handle copies it back into the publish result on release.
    /// </summary>
    private object                   _publishState;

    public SubscriptionContext(
        SubscriptionId subscriptionId,
        uint revision,
        IConfigurationPublishing publisher,
        object publishState)
    {
        // Every argument goes through its setter, and none is checked for null.
        SetSubscriptionId(subscriptionId);
        SetRevision(revision);
        SetPublisher(publisher);
        SetPublishState(publishState);
    }

    public SubscriptionId GetSubscriptionId()
    {
        return _subscriptionId;
    }

    public void SetSubscriptionId(SubscriptionId subscriptionId)
    {
        _subscriptionId = subscriptionId;
    }

    public uint GetRevision()
    {
        return _revision;
    }

    public void SetRevision(uint revision)
    {
        _revision = revision;
    }

    public IConfigurationPublishing GetPublisher()
    {
        return _publisher;
    }

    public void SetPublisher(IConfigurationPublishing publisher)
    {
        _publisher = publisher;
    }

    public object GetPublishState()
    {
        return _publishState;
    }

    public void SetPublishState(object publishState)
    {
        _publishState = publishState;
    }
}
