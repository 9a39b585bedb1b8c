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
        Offline = 1,

        /// <summary>
        /// No specific context: the UIP is launched without an online or offline context.
        /// </summary>
        None
    }
}
