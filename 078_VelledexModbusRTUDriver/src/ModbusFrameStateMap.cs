using System;
using System.Collections.Generic;

namespace Velledex.ModbusRTU.Driver
{
    /// <summary>
    /// Map of the parse states of a Modbus RTU response, keyed by function code. Every RTU frame
    /// starts with the slave address and function code and ends with the two CRC bytes
    /// (CheckByte); the read device identification reply ends itself after its object list.
    /// </summary>
    internal class ModbusFrameStateMap :
        Dictionary<int, List<FrameState>>
    {
        /// <summary>
        /// Key of the states every response starts with (not a function code)
        /// </summary>
        public static readonly int GenericRtuStartPattern = 256;

        /// <summary>
        /// Static instance of ModbusFrameStateMap
        /// </summary>
        public static readonly ModbusFrameStateMap STATE_MAP = new ModbusFrameStateMap
        {
            { GenericRtuStartPattern, new List<FrameState> { FrameState.SlaveAddress, FrameState.FunctionCode } },

            { ModbusFunctionCodes.READ_COILS, new List<FrameState> { FrameState.ReadCount, FrameState.Data, FrameState.CheckByte } },
            { ModbusFunctionCodes.READ_DISCRETE_INPUTS, new List<FrameState> { FrameState.ReadCount, FrameState.Data, FrameState.CheckByte } },
            { ModbusFunctionCodes.READ_HOLDING_REGISTERS, new List<FrameState> { FrameState.ReadCount, FrameState.Data, FrameState.CheckByte } },
            { ModbusFunctionCodes.READ_INPUT_REGISTERS, new List<FrameState> { FrameState.ReadCount, FrameState.Data, FrameState.CheckByte } },
            { ModbusFunctionCodes.WRITE_SINGLE_COIL, new List<FrameState> { FrameState.Address, FrameState.CoilOutput, FrameState.CheckByte } },
            { ModbusFunctionCodes.WRITE_SINGLE_REGISTER, new List<FrameState> { FrameState.Address, FrameState.RegisterValue, FrameState.CheckByte } },
            { ModbusFunctionCodes.READ_EXCEPTION_STATUS, new List<FrameState> { FrameState.ExceptionStatus, FrameState.CheckByte } },
            { ModbusFunctionCodes.DIAGNOSTICS, new List<FrameState> { FrameState.SubFunction, FrameState.DiagnosticsData, FrameState.CheckByte } },
            { ModbusFunctionCodes.GET_COMM_EVENT_COUNTER, new List<FrameState> { FrameState.StatusAndCount, FrameState.CheckByte } },
            { ModbusFunctionCodes.GET_COMM_EVENT_LOG, new List<FrameState> { FrameState.ReadCount, FrameState.Data, FrameState.CheckByte } },
            { ModbusFunctionCodes.WRITE_MULTIPLE_COILS, new List<FrameState> { FrameState.Address, FrameState.WriteCount, FrameState.CheckByte } },
            { ModbusFunctionCodes.WRITE_MULTIPLE_REGISTERS, new List<FrameState> { FrameState.Address, FrameState.WriteCount, FrameState.CheckByte } },
            { ModbusFunctionCodes.REPORT_SERVER_ID, new List<FrameState> { FrameState.ReadCount, FrameState.Data, FrameState.CheckByte } },
            { ModbusFunctionCodes.READ_FILE_RECORD, new List<FrameState> { FrameState.ReadCount, FrameState.Data, FrameState.CheckByte } },
            { ModbusFunctionCodes.WRITE_FILE_RECORD, new List<FrameState> { FrameState.ReadCount, FrameState.Data, FrameState.CheckByte } },
            // Echo of reference address, AND mask and OR mask.
            { ModbusFunctionCodes.MASK_WRITE_REGISTER, new List<FrameState> { FrameState.Address, FrameState.RegisterValue, FrameState.RegisterValue, FrameState.CheckByte } },
            { ModbusFunctionCodes.READ_WRITE_MULTIPLE_REGISTER, new List<FrameState> { FrameState.ReadCount, FrameState.Data, FrameState.CheckByte } },
            { ModbusFunctionCodes.READ_FIFO_QUEUE, new List<FrameState> { FrameState.FifoByteCount, FrameState.CheckByte } },
            {
                ModbusFunctionCodes.READ_IDENTIFICATION_DATA,
                new List<FrameState>
                {
                    FrameState.MeiType,
                    FrameState.DevId,
                    FrameState.ConformityLevel,
                    FrameState.MoreFollows,
                    FrameState.NextObjectId,
                    FrameState.NumberOfObjects,
                    FrameState.ObjectValues
                }
            },
            // Exception reply: function code | 0x80, one exception code byte.
            { ModbusFunctionCodes.ERROR, new List<FrameState> { FrameState.Exception, FrameState.Data, FrameState.CheckByte } },
            // Private response: everything up to the CRC is data.
            { ModbusFunctionCodes.PRIVATE_RESPONSE, new List<FrameState> { FrameState.ResponseData, FrameState.CheckByte } }
        };

        /// <summary>
        /// Get the parse states for a response function code
        /// </summary>
        /// <param name="functionCode">function code of the response (or GenericRtuStartPattern)</param>
        /// <returns>states in frame order</returns>
        /// <exception cref="NotImplementedException">function code without a known response layout</exception>
        public static IEnumerator<FrameState> GetEnumerator(int functionCode)
        {
            if (STATE_MAP.ContainsKey(functionCode))
            {
                return STATE_MAP[functionCode].GetEnumerator();
            }

            if ((functionCode & 0x80) == 0x80)
            {
                return STATE_MAP[ModbusFunctionCodes.ERROR].GetEnumerator();
            }

            throw new NotImplementedException(string.Format("No response layout for function code {0}", functionCode));
        }
    }
}
