namespace uModbus.TCPDriver
{
    ///<summary>
    /// Contains constants pertaining to the various modbus values
    ///</summary>
    internal class ModbusConstants
    {
        /// <summary>
        /// Turn the coil on.
        /// </summary>
        public const byte COIL_ON = 0xFF;

        /// <summary>
        /// Turn the coil off.
        /// </summary>
        public const byte COIL_OFF = 0x00;
    }
}
