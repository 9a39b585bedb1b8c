/*
 * Maps each response function code to the ordered FrameState steps for reading that response, and
 * every list ends in Complete. The map is a single static dictionary built once in an initializer,
 * and GetEnumerator chooses a list from it. MASK_WRITE_REGISTER lists RegisterValue twice, once
 * for each value that follows the address. The extra key 256 lies outside the byte range of
 * function codes, so its header sequence (identifier, protocol, message length, slave address,
 * function code) cannot clash with any code.
 */
namespace uModbus.TCPDriver
{
    /// <summary>
    /// Map of the current state of the modbus frame based on the contents of the response received.
    /// </summary>
    internal class ModbusFrameStateMap :
        Dictionary<int, List<FrameState>>
    {
        /// <summary>
        /// GenericRtuStartPattern 
        /// </summary>
        public static readonly int GenericRtuStartPattern = 256;

        /// <summary>
        /// Static instance of ModbusFrameStateMap
        /// </summary>
        public static readonly ModbusFrameStateMap STATE_MAP = new()
        {

            // all the known response state mappings
            {
                ModbusFunctionCodes.READ_COILS,
                new List<FrameState>(new[] { FrameState.ReadCount, FrameState.Data, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.READ_DISCRETE_INPUTS,
                new List<FrameState>(new[] { FrameState.ReadCount, FrameState.Data, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.READ_HOLDING_REGISTERS,
                new List<FrameState>(new[] { FrameState.ReadCount, FrameState.Data, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.READ_INPUT_REGISTERS,
                new List<FrameState>(new[] { FrameState.ReadCount, FrameState.Data, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.WRITE_SINGLE_COIL,
                new List<FrameState>(new[] { FrameState.Address, FrameState.CoilOutput, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.WRITE_SINGLE_REGISTER,
                new List<FrameState>(new[] { FrameState.Address, FrameState.RegisterValue, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.READ_EXCEPTION_STATUS,
                new List<FrameState>(new[] { FrameState.ExceptionStatus, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.DIAGNOSTICS,
                new List<FrameState>(new[] { FrameState.SubFunction, FrameState.DiagnosticsData, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.GET_COMM_EVENT_COUNTER,
                new List<FrameState>(new[] { FrameState.StatusAndCount, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.GET_COMM_EVENT_LOG,
                new List<FrameState>(new[] { FrameState.ReadCount, FrameState.Data, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.WRITE_MULTIPLE_COILS,
                new List<FrameState>(new[] { FrameState.Address, FrameState.WriteCount, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.WRITE_MULTIPLE_REGISTERS,
                new List<FrameState>(new[] { FrameState.Address, FrameState.WriteCount, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.REPORT_SERVER_ID,
                new List<FrameState>(new[] { FrameState.ReadCount, FrameState.Data, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.READ_FILE_RECORD,
                new List<FrameState>(new[] { FrameState.ReadCount, FrameState.Data, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.WRITE_FILE_RECORD,
                new List<FrameState>(new[] { FrameState.ReadCount, FrameState.Data, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.MASK_WRITE_REGISTER,
                new List<FrameState>(new[] { FrameState.Address, FrameState.RegisterValue, FrameState.RegisterValue, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.READ_WRITE_MULTIPLE_REGISTER,
                new List<FrameState>(new[] { FrameState.ReadCount, FrameState.Data, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.READ_FIFO_QUEUE,
                new List<FrameState>(new[] { FrameState.FifoByteCount, FrameState.Complete })
            },

            {
                ModbusFunctionCodes.READ_IDENTIFICATION_DATA,
                new List<FrameState>(
                    new[]
                    {
                        FrameState.MeiType,
                        FrameState.DevId,
                        FrameState.ConformityLevel,
                        FrameState.MoreFollows,
                        FrameState.NextObjectId,
                        FrameState.NumberOfObjects,
                        FrameState.ObjectValues,
                        FrameState.Complete
                    })
            },

            {
                ModbusFunctionCodes.ERROR,
                new List<FrameState>(new[] { FrameState.Exception, FrameState.Data, FrameState.Complete })
            },

            {
                //Private Response
                ModbusFunctionCodes.PRIVATE_RESPONSE,
                new List<FrameState>(new[] { FrameState.ReadCount, FrameState.Data, FrameState.Complete })
            },
            
            {
                GenericRtuStartPattern,
                new List<FrameState>(new[]
                {
                    FrameState.Identifier,
                    FrameState.Protocol,
                    FrameState.MessageLength,
                    FrameState.SlaveAddress,
                    FrameState.FunctionCode,
                    FrameState.Complete
                })
            }
        };

        /// <summary>
        /// Get the next state on the basis of response function code
        /// </summary>
        /// <param name="functionCode">read count</param>
        /// <returns>next state</returns>
        public static IEnumerator<FrameState> GetEnumerator(int functionCode)
        {
            // An exact key is matched first, so ERROR (0xFF) and PRIVATE_RESPONSE (0xFA) get their
            // own lists even though both have the high bit set. Otherwise a code with bit 0x80 set
            // gets the error list: 0x83 is not a key, and 0x83 & 0x80 is 0x80. Any other unknown
            // code, such as 0x41, gets the private-response list, so this method never returns
            // null or throws for an int input.
            if (STATE_MAP.ContainsKey(functionCode))
            {
                // Each call returns a new enumerator that starts before the first state, so
                // MoveNext must be called before Current. The lists themselves are shared statics,
                // so changing one would affect every caller, and changing it during enumeration
                // makes the enumerator throw.
                return STATE_MAP[functionCode].GetEnumerator();
            }
            else if ((functionCode & 0x80) == 0x80)
            {
                //Resonse Error condition
                return STATE_MAP[ModbusFunctionCodes.ERROR].GetEnumerator();
            }
            else
            {
                //Private Response
                return STATE_MAP[ModbusFunctionCodes.PRIVATE_RESPONSE].GetEnumerator();
            }
        }
    }
}
