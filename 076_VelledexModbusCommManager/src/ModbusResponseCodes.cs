namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Represents a Modbus response codes.
    /// </summary>
    public enum ModbusResponseCodes
    {
        /// <summary>
        /// Good, No response code is received.
        /// </summary>
        Good = 0x00,

        /// <summary>
        /// Bad
        /// </summary>
        Bad = -1,

        /// <summary>
        /// Illegal Function
        /// The function code received in the query is not an allowable action for the Slave.
        ///This may be because the function code is only applicable to newer devices, and was not implemented in the unit selected.
        ///It could also indicate that the Slave is in the wrong state to process a request of this type, for example because it is unconfigured and is being asked to return register values.
        /// </summary>
        IllegalFunction = 0x01,

        /// <summary>
        /// Illegal Data Address
        /// The data address received in the query is not an allowable address for the Slave. More specifically, the combination of reference number and transfer length is invalid.
        /// </summary>
        IllegalDataAddress = 0x02,

        /// <summary>
        /// Illegal Data Value
        /// A value contained in the query data field is not an allowable value for the Slave. This indicates a fault in the structure of the remainder of a complex request, such as that the implied length is incorrect.
        /// </summary>
        IllegalDataValue = 0x03,

        /// <summary>
        /// Slave Device Failure
        /// An unrecoverable error occurred while the Slave was attempting to perform the requested action.
        /// </summary>
        SlaveDeviceFailure = 0x04,

        /// <summary>
        /// Acknowledge
        /// Specialized use in conjunction with programming commands. The Slave has accepted the request and is processing it, but a long duration of time is required to do so.
        /// This response is returned to prevent a timeout error from occurring in the Master. The Master can next issue a Poll Program Complete message to determine whether processing is completed.
        /// </summary>
        Acknowledge = 0x05,

        /// <summary>
        /// Slave Device Busy
        /// The Slave is engaged in processing a long-duration program command. The Master should retransmit the message later when the Slave is free.
        /// </summary>
        SlaveDeviceBusy = 0x06,

        /// <summary>
        /// Negative Acknowledge
        /// The Slave cannot perform the program function received in the query. This code is returned for an unsuccessful programming request using function code 13 or 14 decimal.
        /// The Master should request diagnostic or error information from the Slave.
        /// </summary>
        NegativeAcknowledge = 0x07,

        /// <summary>
        /// Memory Parity Error
        /// The Slave attempted to read extended memory, but detected a parity error in the memory.
        /// The Master can retry the request, but service may be required on the Slave device.
        /// </summary>
        MemoryParityError = 0x08,

        /// <summary>
        /// Gateway Path Unavailable
        /// This code is returned by the Modbus Gateway if a path to the target device de-fined in the request does not exist in the Gateway.
        /// </summary>
        GatewayPathUnavailable = 0x0A,

        /// <summary>
        /// Gateway Target Device Failed to respons
        /// This code is returned by the Modbus Gateway if no response is received from the target device i.e. after the expiry of the target device timeout.
        ///</summary>
        GatewayTargetDeviceFailedToResponse = 0x0B,

        /// <summary>
        /// Bad Communication Error
        /// COM port is not available.
        /// </summary>
        BadCommunicationError = 0x0C,

        /// <summary>
        /// Bad Timeout
        /// Slave response timeout.
        /// </summary>
        BadTimeout = 0x0D
    }
}
