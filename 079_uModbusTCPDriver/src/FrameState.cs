/*
 * Stages of parsing a Modbus TCP frame. The header fields (identifier, protocol, length) come
 * first, then slave address and function code, then function-specific parts such as counts,
 * diagnostics data or device identification objects.
 */
namespace uModbus.TCPDriver
{
    internal enum FrameState
    {
        None ,
        Identifier,
        Protocol,
        MessageLength,
        Delimiter,
        SlaveAddress,
        FunctionCode,
        SubFunction,
        Address,
        ReadCount,
        WriteCount,
        Exception,
        Data,
        RegisterValue,
        Ready,
        Error,
        ResponseData,
        CoilOutput,
        ExceptionStatus,
        DiagnosticsData,
        StatusAndCount,
        FifoByteCount,
        MeiType,
        DevId,
        ConformityLevel,
        MoreFollows,
        NextObjectId,
        NumberOfObjects,
        ObjectValues,
        Complete
    }
}
