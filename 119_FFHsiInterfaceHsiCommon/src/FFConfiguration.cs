/*
 * Holds per-channel fieldbus settings as ten-element arrays with fixed defaults, plus a single
 * ChannelCount byte. Every array property hands out a copy on get and copies into the existing
 * array on set. The backing arrays therefore keep length ten, and outside code never holds a
 * reference to them. The class is marked Serializable, so a formatter writes its private fields.
 */
using System;

namespace FFHsiInterface.Hsi.Common
{
    /// <summary>
    /// This Class defines the required Parameters for the WritefieldbusConfigurationRequest and defines their default values.
    /// </summary>
    ///
    [Serializable]
    public class FFConfiguration
    {
        /// <summary>
        /// Stored on its own; nothing here checks it against the ten slots of the arrays.
        /// </summary>
        private byte _channelCount = 0x00;

        /// <summary>
        /// readonly only fixes the array reference, so the setters below can still overwrite its
        /// elements.
        /// </summary>
        private readonly byte[] _activateChannels = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private byte[] _nodeAddress = { 0xfc, 0xfc, 0xfc, 0xfc, 0xfc, 0xfc, 0xfc, 0xfc, 0xfc, 0xfc };
        private ushort[] _slotTime = { 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08, 0x08 };
        private byte[] _firstUnpolledNodeAddress = { 0x14, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14, 0x14 };
        private byte[] _numberOfUnpolledNodes = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private readonly byte[] _minInterPDUDelay = { 0x10, 0x10, 0x10, 0x10, 0x10, 0x10, 0x10, 0x10, 0x10, 0x10 };
        private readonly byte[] _maxResponseDelay = { 0x0a, 0x0a, 0x0a, 0x0a, 0x0a, 0x0a, 0x0a, 0x0a, 0x0a, 0x0a };
        private uint[] _serialNumber = { 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000 };
        private readonly byte[] _scanRangeStart = { 0x10, 0x10, 0x10, 0x10, 0x10, 0x10, 0x10, 0x10, 0x10, 0x10 };
        private readonly byte[] _scanRangeEnd = { 0xf7, 0xf7, 0xf7, 0xf7, 0xf7, 0xf7, 0xf7, 0xf7, 0xf7, 0xf7 };
        /// <summary>
        /// Starts with ten null entries, while the other arrays start with defaults.
        /// </summary>
        private readonly string[] _interfaceTypes = new string[10];

        public static readonly int numOfParams = 12;

        public byte[] ActivateChannels
        {
            // Because this is a clone, edits to the returned array do not reach the stored
            // settings; assign the array back through the setter to apply them.
            get => (byte[])_activateChannels.Clone();
            // CopyTo writes from index 0. A 3-element value replaces slots 0 to 2 and leaves 3 to
            // 9 unchanged, an 11-element value throws ArgumentException, and null throws
            // ArgumentNullException.
            set => value.CopyTo(_activateChannels, 0);
        }

        public byte ChannelCount
        {
            get => _channelCount;
            set => _channelCount = value;
        }
        public byte[] NodeAddress
        {
            get => (byte[])_nodeAddress.Clone();
            set => value.CopyTo(_nodeAddress, 0);
        }
        public ushort[] SlotTime
        {
            get => (ushort[])_slotTime.Clone();
            set => value.CopyTo(_slotTime, 0);
        }
        public byte[] FirstUnpolledNodeAddress
        {
            get => (byte[])_firstUnpolledNodeAddress.Clone();
            set => value.CopyTo(_firstUnpolledNodeAddress, 0);
        }
        public byte[] NumberOfUnpolledNodes
        {
            get => (byte[])_numberOfUnpolledNodes.Clone();
            set => value.CopyTo(_numberOfUnpolledNodes, 0);
        }

        public byte[] MinInterPDUDelay
        {
            get => (byte[])_minInterPDUDelay.Clone();
            set => value.CopyTo(_minInterPDUDelay, 0);
        }

        public byte[] MaxResponseDelay
        {
            get => (byte[])_maxResponseDelay.Clone();
            set => value.CopyTo(_maxResponseDelay, 0);
        }

        public uint[] SerialNumber
        {
            get => (uint[])_serialNumber.Clone();
            set => value.CopyTo(_serialNumber, 0);
        }
        public byte[] ScanRangeStart
        {
            get => (byte[])_scanRangeStart.Clone();
            set => value.CopyTo(_scanRangeStart, 0);
        }
        public byte[] ScanRangeEnd
        {
            get => (byte[])_scanRangeEnd.Clone();
            set => value.CopyTo(_scanRangeEnd, 0);
        }
        public string[] InterfaceTypes
        {
            get => (string[])_interfaceTypes.Clone();
            set => value.CopyTo(_interfaceTypes, 0);
        }
    }
}
