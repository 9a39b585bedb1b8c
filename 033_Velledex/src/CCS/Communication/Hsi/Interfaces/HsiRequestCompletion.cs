namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public enum HsiRequestCompletion
    {
        /// <summary>
        /// CompletedSuccess is 0, so a default value reads as success.
        /// </summary>
        CompletedSuccess,
        CompletedNoResponse,
        CompletedError,
        Retry,
    }
}
