using Velledex.CCS.Common.Subscription.Interfaces;
using System.Collections.Generic;

/// <summary>
/// This class defines a set of subscription ids.
/// </summary>
public class SubscriptionSet : ISubscriptionSource
{
    // Properties

    public IEnumerable<SubscriptionId> GetSubscriptionIds()
    {
        return subscriptionIds;
    }

    /// <summary>
    /// The sequence is stored as given and not copied; a lazy query is re-run on every enumeration.
    /// </summary>
    public void SetSubscriptionIds(IEnumerable<SubscriptionId> value)
    {
        subscriptionIds = value;
    }

    // Fields

    private IEnumerable<SubscriptionId> subscriptionIds;
}
