/*
 * Holds the fields of one Modbus request or reply and turns a request into bytes. Callers set
 * SlaveAddress, FunctionCode and whichever fields that code reads, then call GetRequest.
 * GetRequest writes the slave address and function code, then a body whose layout the function
 * code chooses, with 16-bit values high byte first; it adds no length header and no checksum.
 * Every property is plain storage with no checks. The device-identification dictionary is created
 * in the constructor and released by Dispose.
 */
namespace uModbus.TCPDriver
{
    #region using
    #endregion

    /// <summary>
    /// Encapsulates a modbus frame based on the various modbusrequest/response frame formats.
    /// </summary>
    public class ModbusFrame : IDisposable
    {
        private byte _SlaveAddress;
        private byte _FunctionCode;
        /// <summary>
        /// Sixteen bits wide: DIAGNOSTICS writes both bytes of it, while READ_IDENTIFICATION_DATA
        /// writes only its low byte.
        /// </summary>
        private ushort _SubFunction;
        private byte _DataCount;
        /// <summary>
        /// GetRequest reads this for the single-register, single-coil, diagnostics, multiple-write,
        /// file-record, mask-write and read-write codes; for those codes it must be non-null or
        /// GetRequest throws.
        /// </summary>
        private byte[] _RequestData;
        private byte[] _ResponseData;
        private int _CheckSum;

        private ushort _ReadCount;
        private byte _ErrorCode;
        private ushort _ReadAddress;
        private bool _ErrorFrame;

        private byte _MeiType;
        private byte _DevIdCode;
        private byte _ObjectId;
        /// <summary>
        /// Keyed by byte; non-null from construction until Dispose runs or the setter assigns null.
        /// </summary>
        private Dictionary<byte, string> _DeviceIdentificatinData;

        private ushort _WriteCount;
        private ushort _WriteAddress;
        private short _OutputValue;
        private short _Status;
        private short _EventCount;

        private byte[] _ServerId;
        private byte _RunIndicatorStatus;

        private short _AndMask;
        private short _OrMask;
        private short _FifoByteCount;
        private short _FifoCount;
        private byte _ConfirmityLevel;
        private byte _MoreFollows;
        private byte _NextObjectId;
        private byte _NoofObjects;

        /// <summary>
        /// Constructor
        /// </summary>
        public ModbusFrame()
        {
            // Created here so that the property is non-null on a new frame; Dispose sets it back
            // to null.
            _DeviceIdentificatinData = new();
        }

        /// <summary>
        /// Number of items to read
        /// </summary>
        public ushort ReadCount
        {
            get { return _ReadCount; }
            set { _ReadCount = value; }
        }

        /// <summary>
        /// Starting address of read operation
        /// </summary>
        public ushort ReadAddress
        {
            // GetRequest also writes this value as the address bytes for READ_FIFO_QUEUE and
            // READ_IDENTIFICATION_DATA, and as the read start for READ_WRITE_MULTIPLE_REGISTER.
            get { return _ReadAddress; }
            set { _ReadAddress = value; }
        }

        /// <summary>
        /// The modbus slave address to execute the request
        /// </summary>
        public byte SlaveAddress
        {
            get { return _SlaveAddress; }
            set { _SlaveAddress = value; }
        }

        /// <summary>
        /// The modbus function code for the request
        /// </summary>
        public byte FunctionCode
        {
            get { return _FunctionCode; }
            set { _FunctionCode = value; }
        }

        /// <summary>
        /// Sub-function code
        /// </summary>
        public ushort SubFunction
        {
            get { return _SubFunction; }
            set { _SubFunction = value; }
        }

        /// <summary>
        /// number of bytes in response data
        /// </summary>
        public byte DataCount
        {
            get { return _DataCount; }
            set { _DataCount = value; }
        }

        /// <summary>
        /// Request data
        /// </summary>
        public byte[] RequestData
        {
            get { return _RequestData; }
            set { _RequestData = value; }
        }

        /// <summary>
        /// Response data
        /// </summary>
        public byte[] ResponseData
        {
            get { return _ResponseData; }
            set { _ResponseData = value; }
        }

        /// <summary>
        /// Frame check sum 
        /// </summary>
        public int CheckSum
        {
            get { return _CheckSum; }
            set { _CheckSum = value; }
        }

        /// <summary>
        /// Error Frame
        /// </summary>
        public bool IsErrorFrame
        {
            get { return _ErrorFrame; }
            set { _ErrorFrame = value; }
        }

        /// <summary>
        /// Error code
        /// </summary>
        public byte ErrorCode
        {
            get { return _ErrorCode; }
            set { _ErrorCode = value; }
        }

        /// <summary>
        /// Type of MEI transport
        /// </summary>
        public byte MeiType
        {
            get { return _MeiType; }
            set { _MeiType = value; }
        }

        /// <summary>
        /// Read device id code
        /// </summary>
        public byte DevIdCode
        {
            get { return _DevIdCode; }
            set { _DevIdCode = value; }
        }

        /// <summary>
        /// Object Id being requested
        /// </summary>
        public byte ObjectId
        {
            get { return _ObjectId; }
            set { _ObjectId = value; }
        }

        /// <summary>
        /// Device Conformity Level
        /// </summary>
        public byte ConfirmityLevel
        {
            get { return _ConfirmityLevel; }
            set { _ConfirmityLevel = value; }
        }

        /// <summary>
        /// Flag indicating more follows
        /// </summary>
        public byte MoreFollows
        {
            get { return _MoreFollows; }
            set { _MoreFollows = value; }
        }

        /// <summary>
        /// Object Id for the first object
        /// </summary>
        public byte NextObjectId
        {
            get { return _NextObjectId; }
            set { _NextObjectId = value; }
        }

        /// <summary>
        /// No. of objects being read
        /// </summary>
        public byte NoOfObjects
        {
            get { return _NoofObjects; }
            set { _NoofObjects = value; }
        }

        /// <summary>
        /// Device identification Data
        /// </summary>
        public Dictionary<byte, string> DeviceIdentificatinData
        {
            get { return _DeviceIdentificatinData; }
            set { _DeviceIdentificatinData = value; }
        }

        /// <summary>
        /// Write operation start address
        /// </summary>
        public ushort WriteAddress
        {
            get { return _WriteAddress; }
            set { _WriteAddress = value; }
        }

        /// <summary>
        /// Number of write operations to be performed
        /// </summary>
        public ushort WriteCount
        {
            get { return _WriteCount; }
            set { _WriteCount = value; }
        }

        /// <summary>
        /// Value of the coil output
        /// </summary>
        public short OutputValue
        {
            get { return _OutputValue; }
            set { _OutputValue = value; }
        }

        /// <summary>
        /// exception status
        /// </summary>
        public short Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        /// <summary>
        /// The event count
        /// </summary>
        public short EventCount
        {
            get { return _EventCount; }
            set { _EventCount = value; }
        }

        /// <summary>
        /// Server Id
        /// </summary>
        public byte[] ServerId
        {
            get { return _ServerId; }
            set { _ServerId = value; }
        }

        /// <summary>
        /// Flag indicating running status
        /// </summary>
        public byte RunIndicatorStatus
        {
            get { return _RunIndicatorStatus; }
            set { _RunIndicatorStatus = value; }
        }

        /// <summary>
        /// And Mask
        /// </summary>
        public short AndMask
        {
            get { return _AndMask; }
            set { _AndMask = value; }
        }

        /// <summary>
        /// OR Mask
        /// </summary>
        public short OrMask
        {
            get { return _OrMask; }
            set { _OrMask = value; }
        }

        /// <summary>
        /// FIFO Byte count
        /// </summary>
        public short FifoByteCount
        {
            get { return _FifoByteCount; }
            set { _FifoByteCount = value; }
        }

        /// <summary>
        /// The FIFO count
        /// </summary>
        public short FifoCount
        {
            get { return _FifoCount; }
            set { _FifoCount = value; }
        }

        /// <summary>
        /// Method to get byte array representation of request
        /// </summary>
        /// <returns>byte array representation</returns>
        public virtual byte[] GetRequest()
        {
            // The MemoryStream grows as bytes are written, and ToArray returns exactly the bytes
            // written. The using declaration disposes the stream when the method leaves, including
            // when the default branch throws.
            using var ms = new MemoryStream();
            ms.WriteByte(_SlaveAddress);
            ms.WriteByte(FunctionCode);
            // The function code alone chooses the body layout. Fields that a branch does not name
            // are ignored, so values left over from earlier use of the frame do not reach the
            // bytes.
            switch (FunctionCode)
            {
                case ModbusFunctionCodes.READ_COILS:
                case ModbusFunctionCodes.READ_DISCRETE_INPUTS:
                case ModbusFunctionCodes.READ_HOLDING_REGISTERS:
                case ModbusFunctionCodes.READ_INPUT_REGISTERS:
                    {
                        // High byte first: ReadAddress 0x0013 and ReadCount 0x0025 give 00 13 00
                        // 25.
                        ms.WriteByte((byte)(ReadAddress >> 8));
                        ms.WriteByte((byte)(ReadAddress & 0xFF));
                        ms.WriteByte((byte)(ReadCount >> 8));
                        ms.WriteByte((byte)(ReadCount & 0xFF));
                        break;
                    }
                case ModbusFunctionCodes.WRITE_SINGLE_COIL:
                    {
                        ms.WriteByte((byte)(WriteAddress >> 8));
                        ms.WriteByte((byte)(WriteAddress & 0xFF));

                        // Only the first RequestData byte is checked. 0xFF produces FF 00 and 0x00
                        // produces 00 00. Any other value appends no value bytes, so the request
                        // is left four bytes long. An empty array throws on index 0.
                        if (RequestData[0] == ModbusConstants.COIL_ON)
                        {
                            ms.WriteByte(ModbusConstants.COIL_ON);
                            ms.WriteByte(ModbusConstants.COIL_OFF);
                        }
                        else if (RequestData[0] == ModbusConstants.COIL_OFF)
                        {
                            ms.WriteByte(ModbusConstants.COIL_OFF);
                            ms.WriteByte(ModbusConstants.COIL_OFF);
                        }
                        break;
                    }
                case ModbusFunctionCodes.WRITE_SINGLE_REGISTER:
                    {
                        ms.WriteByte((byte)(WriteAddress >> 8));
                        ms.WriteByte((byte)(WriteAddress & 0xFF));
                        // A RequestData of more than one byte is copied unchanged, so it must
                        // already be high byte first. A single byte b is widened, because a byte
                        // shifted right by 8 is 0: {0x2A} gives 00 2A. An empty array throws on
                        // index 0.
                        if (RequestData.Length > 1)
                        {
                            ms.Write(RequestData, 0, RequestData.Length);
                        }
                        else
                        {
                            ms.WriteByte((byte)(RequestData[0] >> 8));
                            ms.WriteByte((byte)(RequestData[0] & 0xFF));
                        }
                        break;
                    }
                case ModbusFunctionCodes.DIAGNOSTICS:
                    {
                        // SubFunction is written high byte first. RequestData then follows with no
                        // length field in front of it.
                        ms.WriteByte((byte)(SubFunction >> 8));
                        ms.WriteByte((byte)(SubFunction & 0xFF));
                        ms.Write(RequestData, 0, RequestData.Length);
                        break;
                    }
                case ModbusFunctionCodes.WRITE_MULTIPLE_COILS:
                    {
                        ms.WriteByte((byte)(WriteAddress >> 8));
                        ms.WriteByte((byte)(WriteAddress & 0xFF));
                        ms.WriteByte((byte)(WriteCount >> 8));
                        ms.WriteByte((byte)(WriteCount & 0xFF));

                        // The byte count is WriteCount divided by 8, rounded up. WriteCount 10
                        // gives quotient 1 and remainder 2, so 2 bytes; WriteCount 16 gives
                        // exactly 2. Only the first byteCount bytes of RequestData are sent, and a
                        // shorter array makes Write throw ArgumentException.
                        var remainder = WriteCount % 8;
                        var quotient = WriteCount / 8;
                        var byteCount = remainder == 0 ? quotient : quotient + 1;
                        ms.WriteByte((byte)byteCount);

                        ms.Write(RequestData, 0, byteCount);
                        break;
                    }
                case ModbusFunctionCodes.WRITE_MULTIPLE_REGISTERS:
                    {
                        ms.WriteByte((byte)(WriteAddress >> 8));
                        ms.WriteByte((byte)(WriteAddress & 0xFF));
                        ms.WriteByte((byte)(WriteCount >> 8));
                        ms.WriteByte((byte)(WriteCount & 0xFF));
                        // The byte-count field comes from RequestData.Length, but the number of
                        // bytes copied is 2 * WriteCount. With WriteCount 3, six bytes are copied,
                        // and a RequestData shorter than that throws ArgumentException.
                        ms.WriteByte((byte)RequestData.Length);
                        var dataCount = 2 * WriteCount;
                        ms.Write(RequestData, 0, dataCount);
                        break;
                    }
                case ModbusFunctionCodes.READ_FILE_RECORD:
                case ModbusFunctionCodes.WRITE_FILE_RECORD:
                    {
                        // One length byte comes before the raw bytes. The cast keeps only the low
                        // 8 bits, so a 300-byte array would be announced as 44.
                        ms.WriteByte((byte)(RequestData.Length));
                        ms.Write(RequestData, 0, RequestData.Length);
                        break;
                    }
                case ModbusFunctionCodes.MASK_WRITE_REGISTER:
                    {
                        ms.WriteByte((byte)(WriteAddress >> 8));
                        ms.WriteByte((byte)(WriteAddress & 0xFF));
                        // Everything after the address comes from RequestData unchanged, in the
                        // order given.
                        ms.Write(RequestData, 0, RequestData.Length);
                        break;
                    }
                case ModbusFunctionCodes.READ_WRITE_MULTIPLE_REGISTER:
                    {
                        // write read count

                        ms.WriteByte((byte)(ReadAddress >> 8));
                        ms.WriteByte((byte)(ReadAddress & 0xFF));
                        ms.WriteByte((byte)(ReadCount >> 8));
                        ms.WriteByte((byte)(ReadCount & 0xFF));

                        // write write data

                        ms.WriteByte((byte)(WriteAddress >> 8));
                        ms.WriteByte((byte)(WriteAddress & 0xFF));
                        ms.WriteByte((byte)(WriteCount >> 8));
                        ms.WriteByte((byte)(WriteCount & 0xFF));
                        // Here the byte count is computed rather than taken from
                        // RequestData.Length: WriteCount 4 gives 8. That value is written as a
                        // single byte and is also the number of RequestData bytes copied.
                        var dataCount = WriteCount * 2;
                        ms.WriteByte((byte)dataCount);
                        ms.Write(RequestData, 0, dataCount);
                        break;
                    }
                case ModbusFunctionCodes.READ_FIFO_QUEUE:
                    {
                        // Only the two address bytes follow, so this request is four bytes long.
                        ms.WriteByte((byte)(ReadAddress >> 8));
                        ms.WriteByte((byte)(ReadAddress & 0xFF));
                        break;
                    }
                case ModbusFunctionCodes.READ_IDENTIFICATION_DATA:
                    {
                        // Unlike DIAGNOSTICS, this case narrows SubFunction to its low byte, so
                        // 0x000E becomes 0E. ReadAddress then follows high byte first.
                        ms.WriteByte((byte)SubFunction);
                        ms.WriteByte((byte)(ReadAddress >> 8));
                        ms.WriteByte((byte)(ReadAddress & 0xFF));
                        break;
                    }
                case ModbusFunctionCodes.READ_EXCEPTION_STATUS:
                case ModbusFunctionCodes.GET_COMM_EVENT_COUNTER:
                case ModbusFunctionCodes.GET_COMM_EVENT_LOG:
                case ModbusFunctionCodes.REPORT_SERVER_ID:
                    {
                        // These codes carry no body, so the result holds just the slave address
                        // and the function code.
                        break;
                    }
                default:
                    // Any other code throws, including ERROR and PRIVATE_RESPONSE, which
                    // ModbusFunctionCodes defines but which have no request layout here.
                    throw new Exception("Unable to parse the request data, Invalid function code");                    
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Packs coil states into bits. Element i sets bit i when it equals COIL_ON, clears it when
        /// it equals COIL_OFF, and leaves it alone otherwise. For {0xFF, 0x00, 0xFF}, flags becomes
        /// 0b101 = 5. Because C# masks int shift counts to five bits, element 32 would map back
        /// onto bit 0.
        /// </summary>
        private byte[] GetCoilRequest(byte[] requestData, int requestLength)
        {
            var flags = 0;

            for (var i = 0; i < requestData.Length; i++)
            {
                var power = 1 << i;

                if (requestData[i] == ModbusConstants.COIL_ON)
                {
                    flags |= power;
                }
                else if (requestData[i] == ModbusConstants.COIL_OFF)
                {
                    flags &= ~power;
                }
            }

            // BitConverter uses the platform byte order, so on little-endian hardware the first
            // eight coils end up in the first byte. The int gives only four bytes, so a
            // requestLength above 4 makes Array.Copy throw.
            var flagBytes = BitConverter.GetBytes(flags);
            var coilBytes = new byte[requestLength];

            Array.Copy(flagBytes, 0, coilBytes, 0, requestLength);
            return coilBytes;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Thanks to the null check, calling Dispose more than once is harmless; after the
            // first call, DeviceIdentificatinData returns null.
            if (_DeviceIdentificatinData is not null)
            {
                _DeviceIdentificatinData.Clear();
                _DeviceIdentificatinData = null;
            }
        }
    }

}
