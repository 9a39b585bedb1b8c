/*
 * Holds the settings for one Modbus TCP channel as a serializable record with defaults and no
 * validation. XmlSerializer builds it through the public parameterless constructor and then sets
 * each property from its element.
 */
using System;

namespace Velledex.Modbus.Configuration
{
    [Serializable]
    public class ModbusTCPChannel
    {
        public ModbusTCPChannel()
        {
        }

        private Guid _TcpChannelId;
        public Guid TcpChannelId { get => _TcpChannelId; set => _TcpChannelId = value; }


        private string _TcpChannelName = string.Empty;
        public string TcpChannelName { get => _TcpChannelName; set => _TcpChannelName = value; }

        private string _TcpIPAddress = string.Empty;
        public string TcpIPAddress { get => _TcpIPAddress; set => _TcpIPAddress = value; }

        /// <summary>
        /// 502 is the standard Modbus TCP port.
        /// </summary>
        private int _TcpServerPort = 502;
        public int TcpServerPort { get => _TcpServerPort; set => _TcpServerPort = value; }

        private int _TcpConnectTimeout = 100;
        public int TcpConnectTimeout { get => _TcpConnectTimeout; set => _TcpConnectTimeout = value; }

        private int _TcpRequestTimeout = 100;
        public int TcpRequestTimeout { get => _TcpRequestTimeout; set => _TcpRequestTimeout = value; }

        private int _TcpRetry = 3;
        public int TcpRetry { get => _TcpRetry; set => _TcpRetry = value; }

        /// <summary>
        /// Defaults to 500, five times the request timeout default. The unit is whatever the
        /// consumer of these settings applies.
        /// </summary>
        private int _TcpInterRequestDelay = 500;
        public int TcpInterRequestDelay { get => _TcpInterRequestDelay; set => _TcpInterRequestDelay = value; }

        private bool _TcpActivateChannel = false;
        public bool TcpActivateChannel { get => _TcpActivateChannel; set => _TcpActivateChannel = value; }

        private bool _TcpToRtuConverter = false;
        public bool TcpRtuConverter { get => _TcpToRtuConverter; set => _TcpToRtuConverter = value; }

        /// <summary>
        /// The field is named for the unit ID, but the value serializes under the property name
        /// ModbusAddress. It defaults to unit 1.
        /// </summary>
        private byte _UnitIdAddress = 1;
        public byte ModbusAddress { get => _UnitIdAddress; set => _UnitIdAddress = value; }

        /// <summary>
        /// Together with TcpScanRangeEnd this gives a default range of 0 through 247. Both ends are
        /// bytes, so neither can exceed 255.
        /// </summary>
        private byte _TcpScanRangeStart;
        public byte TcpScanRangeStart { get => _TcpScanRangeStart; set => _TcpScanRangeStart = value; }

        private byte _TcpScanRangeEnd = 247;
        public byte TcpScanRangeEnd { get => _TcpScanRangeEnd; set => _TcpScanRangeEnd = value; }
    }
}
