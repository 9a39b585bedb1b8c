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

        // States the HART host comms (HartModemHostComm, HartDeviceHsiModemFacade, AvengerHartComm)
        // and HartResponseValidator set: the request was not sent, the device's reply status (0x20
        // to 0x24, else a communication error), a reply frame that is not a slave frame, and
        // failures of the host side.
        NotExecuted,
        OperationCompleted,
        EndBlock,
        Continue,
        DataToBeTransfered,
        DataOverRun,
        Communicaation_Error,
        DeviceMalfunction,
        HartError,
        InternalError,
    }
}
