/*
 * Holds the settings for one Modbus RTU serial channel as a plain serializable record whose
 * setters do no checks. Its XML element names follow the property names, such as RtuParityBit and
 * RtuStopBit, not the field names.
 */
using System;
using System.IO.Ports;

namespace Velledex.Modbus.Configuration
{
    [Serializable]
    public class ModbusRTUChannel
    {
        private Guid _RtuChannelId;
        public Guid RtuChannelId { get => _RtuChannelId; set => _RtuChannelId = value; }

        private string _RtuChannelName = string.Empty;
        public string RtuChannelName { get => _RtuChannelName; set => _RtuChannelName = value; }

        private byte _RtuComPort;
        public byte RtuComPort { get => _RtuComPort; set => _RtuComPort = value; }

        private int _RtuBaudRate = 9600;
        public int RtuBaudRate { get => _RtuBaudRate; set => _RtuBaudRate = value; }

        /// <summary>
        /// It is left at the enum's zero value, Parity.None, unless it is set.
        /// </summary>
        private Parity _RtuParity;
        public Parity RtuParityBit { get => _RtuParity; set => _RtuParity = value; }

        /// <summary>
        /// The defaults give a 9600 baud, one stop bit line unless the stored configuration says
        /// otherwise.
        /// </summary>
        private StopBits _RtuStopBits = StopBits.One;
        public StopBits RtuStopBit { get => _RtuStopBits; set => _RtuStopBits = value; }

        private int _RtuConnectTimeout = 100;
        public int RtuConnectTimeout { get => _RtuConnectTimeout; set => _RtuConnectTimeout = value; }

        private int _RtuRequestTimeout = 100;
        public int RtuRequestTimeout { get => _RtuRequestTimeout; set => _RtuRequestTimeout = value; }

        private int _RtuRetry = 3;
        public int RtuRetry { get => _RtuRetry; set => _RtuRetry = value; }

        /// <summary>
        /// Defaults to a scan of addresses 0 through 247, the highest Modbus slave address. The
        /// byte type caps both ends at 255, and nothing checks that start is not above end.
        /// </summary>
        private byte _RtuScanRangeStart;
        public byte RtuScanRangeStart { get => _RtuScanRangeStart; set => _RtuScanRangeStart = value; }

        private byte _RtuScanRangeEnd = 247;
        public byte RtuScanRangeEnd { get => _RtuScanRangeEnd; set => _RtuScanRangeEnd = value; }

        private bool _RtuActivateChannel = false;
        public bool RtuActivateChannel { get => _RtuActivateChannel; set => _RtuActivateChannel = value; }
    }
}
