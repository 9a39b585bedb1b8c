/*
 * Response status values: Good is 0 and Bad is -1. Positive values up to 11 mirror standard Modbus
 * exception codes, and 12 and 13 mark communication failures and timeouts.
 */
namespace uModbus.TCPDriver
{
    internal enum ModbusResponseCodes
    {
        Good = 0,
        Bad = -1,
        IllegalFunction = 1,
        IllegalDataAddress = 2,
        IllegalDataValue = 3,
        SlaveDeviceFailure = 4,
        Acknowledge = 5,
        SlaveDeviceBusy = 6,
        NegativeAcknowledge = 7,
        MemoryParityError = 8,
        GatewayPathUnavailable = 10,
        GatewayTargetDeviceFailedToResponse = 11,
        BadCommunicationError = 12,
        BadTimeout = 13
    }
}
