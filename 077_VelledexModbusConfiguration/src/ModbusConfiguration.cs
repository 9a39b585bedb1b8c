/*
 * Root object for the channel configuration: lists of TCP and serial RTU channels that
 * EncryptDecryptXML writes and reads as one document.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Velledex.Modbus.Configuration
{
    [System.Serializable]
    public class ModbusConfiguration
    {
        public ModbusConfiguration()
        {
            // The constructor creates both lists, so a new configuration serializes with no
            // channels and items can be added straight away.
            ModbusTCPChannel = new List<ModbusTCPChannel>();
            ModbusRTUChannel= new List<ModbusRTUChannel>();
        }

        private List<ModbusTCPChannel> _TcpChannels;
        /// <summary>
        /// Each list item becomes a repeated element directly under the root, with no wrapping list
        /// element.
        /// </summary>
        [XmlElement(typeof(ModbusTCPChannel))]
        public List<ModbusTCPChannel> ModbusTCPChannel { get => _TcpChannels; set => _TcpChannels = value; }

        private List<ModbusRTUChannel> _RtuChannels;
        [XmlElement(typeof(ModbusRTUChannel))]
        public List<ModbusRTUChannel> ModbusRTUChannel { get => _RtuChannels; set => _RtuChannels = value; }
    }
}
