namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public enum HartCompletion
    {
        /// <summary>
        /// NotStarted is 0, so a default instance of this enum reads as not started.
        /// </summary>
        NotStarted,
        Busy,
        DRInitiated,
        DRRunning,
        DRDead,
        DRConflict,
        CompletedSuccess,
        CompletedNoResponse,
        CompletedOtherError,
    }
}
