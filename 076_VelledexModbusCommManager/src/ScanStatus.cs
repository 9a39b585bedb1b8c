namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Scan status
    /// </summary>
    public enum ScanStatus
    {
        /// <summary>
        /// Scan not initialized.
        /// </summary>
        NotInitialized = 0,

        /// <summary>
        /// Scan initialized.
        /// </summary>
        Initialized = 1,

        /// <summary>
        /// Scan in progress.
        /// </summary>
        InProgress = 2,

        /// <summary>
        /// Scan finished.
        /// </summary>
        Completed = 3,

        /// <summary>
        /// Scan aborted.
        /// </summary>
        Aborted = 4,

        /// <summary>
        /// Network error.
        /// </summary>
        NetworkError = 5
    }
}
