/*
 * Holds Modbus settings for five channels, split into serial RTU settings and TCP settings, each
 * kept as a five-element array indexed by channel. Every property getter returns a clone, so
 * changing an element of the returned array leaves the configuration unchanged; to edit one, read
 * the array, change it and assign it back. Every setter copies the given array into the existing
 * storage instead of replacing it.
 */
using System;

// ReSharper disable CheckNamespace
namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Runtime serialization works on the private fields, so the arrays are stored directly rather
    /// than through the cloning properties.
    /// </summary>
    [Serializable]
    public class ModbusConfiguration
    {
        /// <summary>
        /// Equals the number of array properties below: ten Rtu ones and nine Tcp ones.
        /// </summary>
        public static readonly int NumOfParams = 19;
        /// <summary>
        /// Fields sized with this constant follow it; those built from literal lists hold five
        /// values each, which matches it.
        /// </summary>
        public static readonly byte NumOfChannels = 5;

        /// <summary>
        /// Arrays made with new start with default elements, false here, so no channel is active
        /// until a setter marks it.
        /// </summary>
        private readonly bool[] _rtuActivateChannels = new bool[NumOfChannels];
        private int[] _rtuBaudRate = { 9600, 9600, 9600, 9600, 9600 };
        private byte[] _rtuComPort = { 1, 1, 1, 1, 1 };
        private int[] _rtuConnectTimeout = { 100, 100, 100, 100, 100 };
        private byte[] _rtuParity = { 1, 1, 1, 1, 1 };
        private int[] _rtuRequestTimeout = { 100, 100, 100, 100, 100 };
        private int[] _rtuRetry = { 3, 3, 3, 3, 3 };
        private byte[] _rtuScanRangeEnds = { 0xF7, 0xF7, 0xF7, 0xF7, 0xF7 };
        /// <summary>
        /// Defaults to 0 for every channel, while the scan range ends default to 0xF7.
        /// </summary>
        private readonly byte[] _rtuScanRangeStarts = new byte[NumOfChannels];
        private readonly byte[] _rtuStopBits = { 1, 1, 1, 1, 1 };
        private readonly bool[] _tcpActivateChannels = new bool[NumOfChannels];
        private int[] _tcpConnectTimeout = { 100, 100, 100, 100, 100 };
        /// <summary>
        /// Each address starts as null until a setter supplies one.
        /// </summary>
        private string[] _tcpIpAddress = new string[NumOfChannels];
        private int[] _tcpInterRequestDelay = { 500, 500, 500, 500, 500 };
        private int[] _tcpRequestTimeout = { 100, 100, 100, 100, 100 };
        private int[] _tcpRetry = { 3, 3, 3, 3, 3 };
        private byte[] _tcpModbusAddress = { 1, 1, 1, 1, 1 };
        private readonly bool[] _tcpToRtuConverter = new bool[NumOfChannels];
        /// <summary>
        /// Only the first channel has a nonzero default port; the other four start at 0.
        /// </summary>
        private int[] _tcpServerPort = { 502, 0, 0, 0, 0 };
        public bool[] RtuActivateChannels
        {
            get { return (bool[])_rtuActivateChannels.Clone(); }
            // CopyTo writes from index 0: a shorter array overwrites only the leading channels and
            // keeps the rest, for example a two-element array changes channels 0 and 1 only; an
            // array longer than five throws ArgumentException, and null throws
            // NullReferenceException.
            set { value.CopyTo(_rtuActivateChannels, 0); }
        }
        public int[] RtuBaudRate
        {
            get { return (int[])_rtuBaudRate.Clone(); }
            set { value.CopyTo(_rtuBaudRate, 0); }
        }
        public byte[] RtuComPort
        {
            get { return (byte[])_rtuComPort.Clone(); }
            set { value.CopyTo(_rtuComPort, 0); }
        }
        public int[] RtuConnectTimeout
        {
            get { return (int[])_rtuConnectTimeout.Clone(); }
            set { value.CopyTo(_rtuConnectTimeout, 0); }
        }
        public byte[] RtuParity
        {
            get { return (byte[])_rtuParity.Clone(); }
            set { value.CopyTo(_rtuParity, 0); }
        }
        public int[] RtuRequestTimeout
        {
            get { return (int[])_rtuRequestTimeout.Clone(); }
            set { value.CopyTo(_rtuRequestTimeout, 0); }
        }
        public int[] RtuRetry
        {
            get { return (int[])_rtuRetry.Clone(); }
            set { value.CopyTo(_rtuRetry, 0); }
        }
        public byte[] RtuScanRangeEnds
        {
            get { return (byte[])_rtuScanRangeEnds.Clone(); }
            set { value.CopyTo(_rtuScanRangeEnds, 0); }
        }
        public byte[] RtuScanRangeStarts
        {
            get { return (byte[])_rtuScanRangeStarts.Clone(); }
            set { value.CopyTo(_rtuScanRangeStarts, 0); }
        }
        public byte[] RtuStopBits
        {
            get { return (byte[])_rtuStopBits.Clone(); }
            set { value.CopyTo(_rtuStopBits, 0); }
        }
        public bool[] TcpActivateChannels
        {
            get { return (bool[])_tcpActivateChannels.Clone(); }
            set { value.CopyTo(_tcpActivateChannels, 0); }
        }
        public int[] TcpConnectTimeout
        {
            get { return (int[])_tcpConnectTimeout.Clone(); }
            set { value.CopyTo(_tcpConnectTimeout, 0); }
        }
        public string[] TcpIpAddress
        {
            // Clone copies only the string references, which is enough because strings cannot be
            // changed in place.
            get { return (string[])_tcpIpAddress.Clone(); }
            set { value.CopyTo(_tcpIpAddress, 0); }
        }
        public int[] TcpInterRequestDelay
        {
            get { return (int[])_tcpInterRequestDelay.Clone(); }
            set { value.CopyTo(_tcpInterRequestDelay, 0); }
        }
        public int[] TcpRequestTimeout
        {
            get { return (int[])_tcpRequestTimeout.Clone(); }
            set { value.CopyTo(_tcpRequestTimeout, 0); }
        }
        public int[] TcpRetry
        {
            get { return (int[])_tcpRetry.Clone(); }
            set { value.CopyTo(_tcpRetry, 0); }
        }
        public byte[] TcpModbusAddress
        {
            get { return (byte[])_tcpModbusAddress.Clone(); }
            set { value.CopyTo(_tcpModbusAddress, 0); }
        }
        public bool[] TcpToRtuConverter
        {
            get { return (bool[])_tcpToRtuConverter.Clone(); }
            set { value.CopyTo(_tcpToRtuConverter, 0); }
        }
        public int[] TcpServerPort
        {
            get { return (int[])_tcpServerPort.Clone(); }
            set { value.CopyTo(_tcpServerPort, 0); }
        }
    }
}
