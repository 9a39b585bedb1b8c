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

        // Names the host comms (UsbFfHostComm, TrexFfHostComm), HartResponseValidator and the request
        // processors (HartRequestProcessor, FfRequestProcessor, TaskBasedHsiRequestProcessor) use
        // for the same outcomes: what a host comm sets must match what the processor's switch looks for.
        Success = CompletedSuccess,
        Complete = CompletedSuccess,
        Completed = CompletedSuccess,
        RequestSuccess = CompletedSuccess,
        Failure = CompletedError,
        Error = CompletedError,
        RequestFailure = CompletedError,
        CommlayerError = CompletedError,
        Failed = Retry,
        Pending = Retry,
        RetryMultiSend = Retry,

        // Outcomes of their own.
        Cancelled,
        InternalError,
        Invalid,
        UnexpectedError,
    }
}
