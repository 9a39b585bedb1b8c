namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// Where a container's subscription to its content stands.
    /// </summary>
    public enum SubscriptionState
    {
        /// <summary>Not subscribed (yet).</summary>
        NotSubscribed = 0,

        /// <summary>Subscribing is in progress.</summary>
        Processing,

        /// <summary>Subscribed.</summary>
        Subscribed,

        /// <summary>The subscription was made by the last attempt.</summary>
        SuccessfullySubscribed,

        /// <summary>The last attempt to subscribe failed.</summary>
        UnsuccessfullySubscribed,

        /// <summary>An unsubscribe was asked for before a subscription stood.</summary>
        PendingMarks,
    }
}
