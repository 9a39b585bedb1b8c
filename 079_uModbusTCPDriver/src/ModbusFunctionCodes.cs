namespace uModbus.TCPDriver
{
    /// <summary>
    /// The function codes used in various modbus requests and responses.
    /// </summary>
    public class ModbusFunctionCodes
    {
        /// <summary>
        /// Read coils function code
        /// </summary>
        public const byte READ_COILS = 0x01;

        /// <summary>
        /// Read discreate inputs function code
        /// </summary>
        public const byte READ_DISCRETE_INPUTS = 0x02;

        /// <summary>
        /// Read holding registers function code
        /// </summary>
        public const byte READ_HOLDING_REGISTERS = 0x03;

        /// <summary>
        /// Read input registers function code
        /// </summary>
        public const byte READ_INPUT_REGISTERS = 0x04;

        /// <summary>
        /// Write single coil function code
        /// </summary>
        public const byte WRITE_SINGLE_COIL = 0x05;

        /// <summary>
        /// Write single register function code
        /// </summary>
        public const byte WRITE_SINGLE_REGISTER = 0x06;

        /// <summary>
        /// ReadExceptionStatus function code
        /// </summary>
        public const byte READ_EXCEPTION_STATUS = 0x07;

        /// <summary>
        /// Diagnostics function code
        /// </summary>
        public const byte DIAGNOSTICS = 0x08;

        /// <summary>
        /// ReadEventCounter function code
        /// </summary>
        public const byte GET_COMM_EVENT_COUNTER = 0x0b;

        /// <summary>
        /// FetchEventCommunication function code
        /// </summary>
        public const byte GET_COMM_EVENT_LOG = 0x0c;

        /// <summary>
        /// Write multiple coils function code
        /// </summary>
        public const byte WRITE_MULTIPLE_COILS = 0x0f;

        /// <summary>
        /// Write multiple registers function code
        /// </summary>
        public const byte WRITE_MULTIPLE_REGISTERS = 0x10;

        /// <summary>
        /// ReportSlaveId function code
        /// </summary>
        public const byte REPORT_SERVER_ID = 0x11;

        /// <summary>
        /// ReadGeneralReference function code
        /// </summary>
        public const byte READ_FILE_RECORD = 0x14;

        /// <summary>
        /// WriteGeneralReference function code
        /// </summary>
        public const byte WRITE_FILE_RECORD = 0x15;

        /// <summary>
        /// MaskWriteRegister function code
        /// </summary>
        public const byte MASK_WRITE_REGISTER = 0x16;

        /// <summary>
        /// Read write multiple registers function code
        /// </summary>
        public const byte READ_WRITE_MULTIPLE_REGISTER = 0x17;

        /// <summary>
        /// FifoCount function code
        /// </summary>
        public const byte READ_FIFO_QUEUE = 0x18;

        /// <summary>
        /// Read device indentification data function code
        /// </summary>
        public const byte READ_IDENTIFICATION_DATA = 0x2b;

        /// <summary>
        /// Request/ response contains an error code
        /// </summary>
        public const byte ERROR = 0xff;

        /// <summary>
        /// Function code for private message
        /// </summary>
        public const byte PRIVATE_RESPONSE = 0xFA;

    }
}
