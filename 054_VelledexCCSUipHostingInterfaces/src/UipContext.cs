namespace Velledex.CCS.UipHosting.Interfaces
{
    /// <summary>
    /// Zero is Online, so an unset value means online.
    /// </summary>
    public enum UipContext
    {
        /// <summary>
        /// Online context
        /// </summary>
        Online = 0,

        /// <summary>
        /// Offline context
        /// </summary>
        Offline = 1
    }
}
