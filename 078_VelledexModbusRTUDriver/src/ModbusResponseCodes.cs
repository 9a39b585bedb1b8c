namespace Velledex.ModbusRTU.Driver
{
    /// <summary>
    /// Modbus 응답 코드
    /// </summary>
    internal enum ModbusResponseCodes
    {
        #region Common (Non-Exception-Based) Error Conditions

        /// <summary>
        /// 성공 0x00
        /// </summary>
        Good = 0x00,

        /// <summary>
        /// 실패 -1
        /// </summary>
        Bad = -1,

        #endregion

        #region Exception-Code-Based Error Conditions

        /// <summary>
        /// Exception Code=1 IllegalFunction
        /// </summary>
        IllegalFunction = 0x01,

        /// <summary>
        /// Exception Code=2 IllegalDataAddress
        /// </summary>
        IllegalDataAddress = 0x02,

        /// <summary>
        /// Exception Code=3 IllegalDataValue
        /// </summary>
        IllegalDataValue = 0x03,

        /// <summary>
        /// Exception Code=4 SlaveDeviceFailure
        /// </summary>
        SlaveDeviceFailure = 0x04,

        /// <summary>
        /// Exception Code=5 Acknowledge
        /// </summary>
        Acknowledge = 0x05,

        /// <summary>
        /// Exception Code=6 SlaveDeviceBusy
        /// </summary>
        SlaveDeviceBusy = 0x06,

        /// <summary>
        /// Exception Code=7 NegativeAcknowledge
        /// </summary>
        NegativeAcknowledge = 0x07,

        /// <summary>
        /// Exception Code=8 MemoryParityError
        /// </summary>
        MemoryParityError = 0x08,

        /// <summary>
        /// Exception Code=10 GatewayPathUnavailable
        /// </summary>
        GatewayPathUnavailable = 0x0A,

        /// <summary>
        /// Exception Code=11 GatewayTargetDeviceFailedToResponse
        /// </summary>
        GatewayTargetDeviceFailedToResponse = 0x0B

        #endregion
    }
}
