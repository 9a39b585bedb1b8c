using System.ComponentModel;

namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Represents a baudrate enum.
    /// </summary>
    public enum BaudRate
    {
        /// <summary>
        /// Baudrate 1200.
        /// </summary>
        [Description("1200")]
        Br1200 = 0,

        /// <summary>
        /// Baudrate 2400.
        /// </summary>
        [Description("2400")]
        Br2400 = 1,

        /// <summary>
        /// Baudrate 4800.
        /// </summary>
        [Description("4800")]
        Br4800 = 2,

        /// <summary>
        /// Baudrate 9600.
        /// </summary>
        [Description("9600")]
        Br9600 = 3,

        /// <summary>
        /// Baudrate 19200.
        /// </summary>
        [Description("19200")]
        Br19200 = 4,

        /// <summary>
        /// Baudrate 38400.
        /// </summary>
        [Description("38400")]
        Br38400 = 5,

        /// <summary>
        /// Baudrate 57600.
        /// </summary>
        [Description("57600")]
        Br57600 = 6,

        /// <summary>
        /// Baudrate 115200.
        /// </summary>
        [Description("115200")]
        Br115200 = 7,

        /// <summary>
        /// Baudrate 230400.
        /// </summary>
        [Description("230400")]
        Br230400 = 8,

        /// <summary>
        /// Baudrate 460800.
        /// </summary>
        [Description("460800")]
        Br460800 = 9,

        /// <summary>
        /// Baudrate 921600.
        /// </summary>
        [Description("921600")]
        Br921600 = 10
    }
}
