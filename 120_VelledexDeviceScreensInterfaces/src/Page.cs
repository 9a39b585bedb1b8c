namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Represents the selected page in Hosting window
    /// </summary>
    public enum Page
    {
        /// <summary>
        /// ProcessVariables is first and therefore the default page of an unset Page value.
        /// </summary>
        ProcessVariables,
        Configure,
        ConfigureOffline,
        Diagnostics,
        Maintenance,
        Compare,
        ConfigureForBulkTransfer,
        CrossBlock,
        Alerts,
        Trends,
        Primary,
    }
}
