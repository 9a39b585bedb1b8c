namespace uModbus.TCPDriver.Core
{
    /// <summary>
    /// Defines a Modbus tcp/ip response object.
    /// </summary>
    public class ModbusResponse
    {
        private byte[] _Data;

        /// <summary>
        /// Get/Set Data
        /// </summary>
        public byte[] Data { get { return _Data; } set { _Data = value; } }

        /// <summary>
        /// Holds an int code, presumably one of the ModbusResponseCodes values, so negative values
        /// are possible.
        /// </summary>
        private int _StatusCode;

        /// <summary>
        /// Get/Set StatusCode
        /// </summary>
        public int StatusCode { get { return _StatusCode; } set { _StatusCode = value; } }

       
    }
}
