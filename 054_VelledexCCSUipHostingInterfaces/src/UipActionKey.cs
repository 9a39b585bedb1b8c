namespace Velledex.CCS.UipHosting.Interfaces
{
    /// <summary>
    /// Enumeration of Uip button actions.
    /// </summary>
    public enum UipActionKey
    {
        /// <summary>
        /// Other
        /// </summary>
        Other = 0,

        /// <summary>
        /// Ok
        /// </summary>
        Ok = 1,

        /// <summary>
        /// Apply
        /// </summary>
        Apply = 2,

        /// <summary>
        /// Save
        /// </summary>
        Save = 3,

        /// <summary>
        /// Cancel
        /// </summary>
        Cancel = 4,

        /// <summary>
        /// Close
        /// </summary>
        Close = 5,

        /// <summary>
        /// Help
        /// </summary>
        Help = 6
    }
}
