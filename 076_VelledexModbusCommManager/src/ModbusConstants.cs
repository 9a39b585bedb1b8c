namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Represents a Modbus constants.
    /// </summary>
    public static class ModbusConstants
    {
        /// <summary>
        /// Modbus minimum address
        /// </summary>
        public const int MODBUS_MIN_ADDRESS = 0;

        /// <summary>
        /// Modbus maximum address
        /// </summary>
        public const int MODBUS_MAX_ADDRESS = 247;
        
        /// <summary>
        /// Modbus TCP/IP maximum address
        /// </summary>
        public const int MODBUSTCP_MAX_ADDRESS = 254;

        /// <summary>
        /// Master address
        /// </summary>
        public const byte MASTER_ADDRESS = 0x80;

        /// <summary>
        /// Maximum channel count
        /// </summary>
        public const byte MAX_CHANNEL_COUNT_SUPPORTED = 5;
    }
}
