namespace Velledex.Utilities.Common.Events
{
    /// <summary>
    /// The thread a subscriber's action runs on when the event is published.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>On the publishing thread, before Publish returns.</summary>
        PublisherThread,

        /// <summary>On the UI thread, queued through the dispatcher captured at subscription.</summary>
        UIThread,

        /// <summary>On a thread-pool thread; Publish does not wait for it.</summary>
        BackgroundThread
    }
}
