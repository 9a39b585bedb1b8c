namespace Velledex.DeviceScreens.Common.Events
{
    /// <summary>
    /// Specifies on which thread a subscriber will be called.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>
        /// Publisher thread runs the handler inline; UI thread goes through the dispatcher;
        /// background uses a pool thread.
        /// </summary>
        PublisherThread = 0,
        UIThread = 1,
        BackgroundThread = 2
    }
}
