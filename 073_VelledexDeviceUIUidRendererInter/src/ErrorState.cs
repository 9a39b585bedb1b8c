namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// List of mandatory error states required by UI for error handling
    /// </summary>
    public enum ErrorState
    {
        /// <summary>
        /// The values after NoError are implicit (1, 2, and so on), so inserting a member shifts
        /// every later value.
        /// </summary>
        NoError = 0,
        ErrorLoading,
        ErrorSubscribing,
        ErrorReading,
        ErrorInitializing,
        ErrorInitAction,
        ErrorExitAction,
        ErrorWaveformHasNoValidAxes,
        RenderingError,
        Warning,
        REQUEST_TOO_LARGE,
        STANDBY_ERROR,
        LifeCycleError,
        Commfail,
    }   
}
