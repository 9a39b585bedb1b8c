/*
 * Declares the managed entry points into the native libHartCommStk.so HART stack, along with the
 * codes that stack works with. InitializeAvenger sets the stack up with an SPI device, a channel
 * select and two callback pointers. SendHartMsg passes a request buffer, its length and a retry
 * count. GetLastAvengerError returns a numeric error code, and ShutdownAvenger closes the stack.
 * Each method is a P/Invoke call, so the library must be loadable at run time.
 */
using System;
using System.Runtime.InteropServices;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;

namespace Velledex.Communication.HartImplementation.AvengerXP
{
    public static class AvengerDriver
    {
        /// <summary>
        /// Members count up from Success = 0, so GpioError is 2 and OtherError is 13.
        /// </summary>
        public enum AvengerErrorCodes
        {
            Success = 0,
            SpiBusError = 1,
            GpioError,
            SpiBusTimeout,
            CarrierDetectActive,
            OtherBurstingDeviceTimeout,
            OtherMasterTimeout,
            AvengerConfigError,
            TxCompleteTimeout,
            Overflow,
            StartOfMessageError,
            ClearToSendTimeout,
            DriverNotInitialized,            
            OtherError
        }

        public enum HartMessageTypes
        {
            Unknown = 0,
            SlaveToPrimaryMaster,
            PrimaryMasterToSlave,
            SlaveToSecondaryMaster,
            SecondaryMasterToSlave,
            BurstToPrimaryMaster,
            BurstToSecondaryMaster,
            WrongExpectedResponse,
            FatalResponseError,
            NoSlaveRsp,
            AvengerTransmitError,
            LastHartMessageType
        }        

        /// <summary>
        /// The callback pointers normally come from managed delegates, and those delegates must
        /// stay alive for as long as the native side may call them.
        /// </summary>
        [DllImport("libHartCommStk.so", EntryPoint = "InitializeAvenger")]
        public static extern bool InitializeAvenger(IntPtr eventCallback, string spiDevice, byte spiChannelSelect, IntPtr loggingCallback);

        [DllImport("libHartCommStk.so", EntryPoint = "ShutdownAvenger")]
        public static extern void ShutdownAvenger();

        /// <summary>
        /// The request must already sit in unmanaged memory, and its length is limited to what fits
        /// in 16 bits.
        /// </summary>
        [DllImport("libHartCommStk.so", EntryPoint = "SendHartMsg")]
        public static extern bool SendHartMsg(IntPtr hartRequestMsg, UInt16 size, byte numRetries);

        [DllImport("libHartCommStk.so", EntryPoint = "GetLastAvengerError")]
        public static extern UInt32 GetLastAvengerError();
    }
}
