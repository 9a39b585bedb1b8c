namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Modbus function codes the channel handlers parse replies for. Error is the exception flag
    /// (0x80) a device sets on the function code of an exception reply.
    /// </summary>
    public enum ModbusFunctionCodes : byte
    {
        ReadCoils = 0x01,
        ReadInput = 0x02,
        ReadHoldingRegisters = 0x03,
        ReadInputRegisters = 0x04,
        WriteCoil = 0x05,
        WriteSingleRegister = 0x06,
        ReadExceptionStatus = 0x07,
        Diagnostics = 0x08,
        CommEventCounter = 0x0B,
        GetCommunicationEventLog = 0x0C,
        WriteMultipleCoils = 0x0F,
        WriteMultipleRegisters = 0x10,
        ReadFileRecord = 0x14,
        WriteFileRecord = 0x15,
        MaskWriteRegister = 0x16,
        GenericEncapsulationInterfaceTransport = 0x2B,
        Error = 0x80
    }

    /// <summary>
    /// Status codes of a driver response that the identification read treats apart.
    /// </summary>
    public enum ModbusStatusCodes : uint
    {
        /// <summary>
        /// The device answered, but with exception 01 (illegal function): it is live and does not
        /// know the identification request, so its identification stays "Unknown".
        /// </summary>
        BadUnknownResponse = (uint)ModbusResponseCodes.IllegalFunction
    }
}
