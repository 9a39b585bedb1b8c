using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using Velledex.Modbus.Common.Logger;
using Velledex.Modbus.Common.Utils;

namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Configuration details received from Modbus config library when "Scan" is invoked.
    /// </summary>
    [Serializable]
    public class ParemeterSetConfigurations
    {
        /// <summary>
        /// TCP's configuration details.
        /// </summary>
        private TcpParameterSetConfiguration _TcpParameterSet;

        /// <summary>
        /// RTU's configuration details.
        /// </summary>
        private RtuParameterSetConfiguration _RtuParameterSet;

        /// <summary>
        /// Represents a regular expression for IP.
        /// </summary>
        private Regex _IpRegex;

        /// <summary>
        /// Get or set tcp parameter set configuration.
        /// </summary>
        public TcpParameterSetConfiguration TcpParameterSet
        {
            get
            {
                return _TcpParameterSet;
            }
            set
            {
                _TcpParameterSet = value;
            }
        }

        /// <summary>
        /// Get or set rtu parameter set configuration.
        /// </summary>
        public RtuParameterSetConfiguration RtuParameterSet
        {
            get
            {
                return _RtuParameterSet;
            }
            set
            {
                _RtuParameterSet = value;
            }
        }

        /// <summary>
        /// Get or set ip regex.
        /// </summary>
        public Regex IpRegex { get => _IpRegex; set => _IpRegex = value; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ParemeterSetConfigurations()
        {
            TcpParameterSet = new TcpParameterSetConfiguration();
            RtuParameterSet = new RtuParameterSetConfiguration();

            // Regular expression.
            // Check whether IP adresses are in correct format.
            IpRegex = new Regex(@"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");
        }

        /// <summary>
        /// Set ip address.
        /// </summary>
        /// <param name="ipAddress">IP address</param>
        /// <returns>IP address</returns>
        public bool SetIpAddress(string[] ipAddress)
        {
            Logger.LogInfo("ParemeterSetConfigurations :: SetIpAddress(+)");

            bool isIpAddress = false;
            bool isErrorState = false;
            var position = 0;

            ipAddress.ToList().ForEach(ipAddr =>
            {
                // Empty entries are skipped without changing the result, yet they still advance
                // the index so each input entry stays paired with the stored entry at the same
                // position.
                if (!String.IsNullOrEmpty(ipAddr) && 0 < ipAddr.Length)
                {
                    // An address equal to the one already stored at the same index counts as
                    // unchanged and is accepted without the regex or duplicate check.
                    if (ipAddr != _TcpParameterSet.TcpIPAddress[position])
                    {
                        // Once a duplicate has been found, later entries cannot turn the result
                        // back to true.
                        if (!isErrorState)
                        {
                            if (IpRegex.IsMatch(ipAddr))
                            {
                                // A new address that matches any stored address, at any index, is
                                // a duplicate and sets the error state for the rest of the call.
                                for (int index = 0; index < _TcpParameterSet.TcpIPAddress.Length; index++)
                                {
                                    if (ipAddr == _TcpParameterSet.TcpIPAddress[index])
                                    {
                                        isIpAddress = false;
                                        isErrorState = true;
                                        break;
                                    }
                                    else
                                    {
                                        isIpAddress = true;
                                    }
                                }
                            }
                            else
                            {
                                isIpAddress = false;
                                isErrorState = true;
                            }
                        }
                    }
                    else
                    {
                        if (!isErrorState)
                        {
                            isIpAddress = true;
                        }
                    }
                }

                // The input array is matched to TcpIPAddress by position, so an input longer than
                // TcpIPAddress throws IndexOutOfRangeException on the comparison above.
                ++position;
            });

            Logger.LogInfo("ParemeterSetConfigurations :: SetIpAddress(-)");

            // The result reflects only the last entry that changed the flag. Nothing is written to
            // TcpIPAddress here, and an all-empty input returns false.
            return isIpAddress;
        }

        /// <summary>
        /// Checks whether timeout is valid.
        /// </summary>
        /// <param name="requestTimeoutArray">Timeout value array</param>
        /// <returns>True or false</returns>
        public bool CheckTimeout(int[] requestTimeoutArray)
        {
            Logger.LogInfo("ParemeterSetConfigurations :: CheckTimeout(+)");

            bool isValidTimeOut = true;

            requestTimeoutArray.ToList().ForEach(timeOut =>
            {
                // Each timeout must lie in 0 to 30000 inclusive. One value out of range makes the
                // whole array invalid, and an empty array is valid.
                if (0 > timeOut || 30000 < timeOut)
                {
                    isValidTimeOut = false;
                }
            });

            Logger.LogInfo("ParemeterSetConfigurations :: CheckTimeout(-)");

            return isValidTimeOut;
        }

        /// <summary>
        /// Checks whether retry is valid.
        /// </summary>
        /// <param name="retryArray">Retry value array</param>
        /// <returns>True or false</returns>
        public bool CheckRetry(int[] retryArray)
        {
            Logger.LogInfo("ParemeterSetConfigurations :: CheckRetry(+)");

            bool isValidRetryCount = true;

            retryArray.ToList().ForEach(retry =>
            {
                // Each retry count must lie in 0 to 5 inclusive. One value out of range makes the
                // whole array invalid, and an empty array is valid.
                if (0 > retry || 5 < retry)
                {
                    isValidRetryCount = false;
                }
            });

            Logger.LogInfo("ParemeterSetConfigurations :: CheckRetry(-)");

            return isValidRetryCount;
        }
    }

    /// <summary>
    /// Handles TCP specific values
    /// </summary>
    public class TcpParameterSetConfiguration
    {
        /// <summary>
        /// ID for TCP parameter
        /// </summary>
        private Guid[] _TcpParameterID;

        /// <summary>
        /// TCP IP Address for Modbus Server
        /// </summary>
        private string[] _TcpIPAddress;

        /// <summary>
        /// Each TCP servers port number that is used for communication
        /// </summary>
        private int[] _TcpServerPort;

        /// <summary>
        /// Time after which Client waits to make initial connection (server)
        /// </summary>
        private int[] _TcpConnectTimeout;

        /// <summary>
        /// Time after which Client waits for a response from Modbus Slave (server) this allows slightly greater time for a response than the slaves actual response timeout.
        /// </summary>
        private int[] _TcpRequestTimeout;

        /// <summary>
        /// Number of times that the Modbus server will retry an operation
        /// </summary>
        private int[] _TcpRetry;

        /// <summary>
        /// Inter-frame gap between any two communications on the physical media
        /// </summary>
        private int[] _TcpInterRequestDelay;

        /// <summary>
        /// A unique address given to each Modbus server 1-254
        /// </summary>
        private byte[] _TcpUnitIdAddress;

        /// <summary>
        /// TCP to RTU converter setting.
        /// 1 - if unit is on a TCP network connected to an RTU network using a gateway
        /// 0 - Standard
        /// </summary>
        private bool[] _TcpRtuConverter;

        /// <summary>
        /// TCP activate channel setting.
        /// 1 - A TCP server is to be polled
        /// 0 - TCP server not to be polled
        /// </summary>
        private bool[] _TcpActivateChannel;

        /// <summary>
        /// First Modbus Address to be included in a Modbus network Scan.
        /// </summary>
        private byte[] _TcpScanRangeStart;

        /// <summary>
        /// Last Modbus Address to be included in a Modbus network Scan.
        /// </summary>
        private byte[] _TcpScanRangeEnd;

        /// <summary>
        /// Get or set TCP parameter Id.
        /// </summary>
        public Guid[] TcpParameterID { get => _TcpParameterID; set => _TcpParameterID = value; }

        /// <summary>
        /// Get or set TCP IP Address.
        /// </summary>
        public string[] TcpIPAddress { get => _TcpIPAddress; set => _TcpIPAddress = value; }

        /// <summary>
        /// Get or set TCP server port.
        /// </summary>
        public int[] TcpServerPort { get => _TcpServerPort; set => _TcpServerPort = value; }

        /// <summary>
        /// Get or set TCP connect timeout.
        /// </summary>
        public int[] TcpConnectTimeout { get => _TcpConnectTimeout; set => _TcpConnectTimeout = value; }

        /// <summary>
        /// Get or set TCP request timeout.
        /// </summary>
        public int[] TcpRequestTimeout { get => _TcpRequestTimeout; set => _TcpRequestTimeout = value; }

        /// <summary>
        /// Get or set TCP retry.
        /// </summary>
        public int[] TcpRetry { get => _TcpRetry; set => _TcpRetry = value; }

        /// <summary>
        /// Get or set TCP inter request delay.
        /// </summary>
        public int[] TcpInterRequestDelay { get => _TcpInterRequestDelay; set => _TcpInterRequestDelay = value; }

        /// <summary>
        /// Get or set TCP unit Id address.
        /// </summary>
        public byte[] ModbusAddress { get => _TcpUnitIdAddress; set => _TcpUnitIdAddress = value; }

        /// <summary>
        /// Get or set TCP activate channel.
        /// </summary>
        public bool[] TcpActivateChannel { get => _TcpActivateChannel; set => _TcpActivateChannel = value; }

        /// <summary>
        /// Get or set TCP TO RTU converter.
        /// </summary>
        public bool[] TcpRtuConverter { get => _TcpRtuConverter; set => _TcpRtuConverter = value; }

        /// <summary>
        /// Get or set TCP scan start range.
        /// </summary>
        public byte[] TcpScanRangeStart { get => _TcpScanRangeStart; set => _TcpScanRangeStart = value; }

        /// <summary>
        /// Get or set TCP scan end range.
        /// </summary>
        public byte[] TcpScanRangeEnd { get => _TcpScanRangeEnd; set => _TcpScanRangeEnd = value; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TcpParameterSetConfiguration()
        {
            // Every per-channel array holds five entries, one for each channel, and all arrays of
            // a channel share the same index. New Guids are created for each instance.
            TcpParameterID = new Guid[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
            TcpActivateChannel = new bool[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { false, false, false, false, false };
            // Addresses start empty, so SetIpAddress treats any non-empty entry as new.
            TcpIPAddress = new string[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { "", "", "", "", "" };
            TcpServerPort = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 502, 502, 502, 502, 502 };
            TcpConnectTimeout = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 100, 100, 100, 100, 100 };
            TcpRequestTimeout = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 100, 100, 100, 100, 100 };
            TcpRetry = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 3, 3, 3, 3, 3 };
            TcpInterRequestDelay = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 500, 500, 500, 500, 500 };
            ModbusAddress = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 1, 1, 1, 1, 1 };
            TcpRtuConverter = new bool[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { false, false, false, false, false };
            TcpScanRangeStart = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 0, 0, 0, 0, 0 };
            // The default scan covers addresses 0 to 247 on every channel.
            TcpScanRangeEnd = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 247, 247, 247, 247, 247 };
        }

        /// <summary>
        /// Check TCP scan start range.
        /// </summary>
        /// <param name="scanRangeArray">Scan range array</param>
        /// <returns>True or false</returns>
        public bool CheckTCPScanStartRange(byte[] scanRangeArray)
        {
            // The input is paired by index with TcpScanRangeEnd, so more than five entries throws
            // IndexOutOfRangeException.
            int i = 0;
            bool isValid = true;
            scanRangeArray.ToList().ForEach(scanRange =>
            {
                // A byte is never negative, so only a start greater than the stored end of the
                // same channel fails. Start equal to end is accepted.
                if (0 <= scanRange && scanRange > _TcpScanRangeEnd[i])
                {
                    isValid = false;
                }
                i++;
            });

            return isValid;
        }

        /// <summary>
        /// Check TCP scan end range.
        /// </summary>
        /// <param name="scanRangeArray">Scan range array</param>
        /// <returns>True or false</returns>
        public bool CheckTCPScanEndRange(byte[] scanRangeArray)
        {
            int i = 0;
            bool isValid = true;
            scanRangeArray.ToList().ForEach(scanRange =>
            {

                // The && is evaluated before the ||. An end below the stored start of the same
                // channel fails, and so does any end above 247. With start 10, an end of 5 or 248
                // fails and 10 passes.
                if (0 <= scanRange && scanRange < _TcpScanRangeStart[i] || scanRange > ModbusConstants.MODBUS_MAX_ADDRESS)
                {
                    isValid = false;
                }
                i++;
            });

            return isValid;
        }
    }

    /// <summary>
    /// Handles RTU specific values
    /// of all communication channel
    /// </summary>
    public class RtuParameterSetConfiguration
    {
        /// <summary>
        /// ID for DTM method
        /// </summary>
        private Guid[] _RtuParameterID;

        /// <summary>
        /// Identifies the windows com port within the host PC that is to be used for ModbusRTU communications.
        /// </summary>
        private byte[] _RtuComPort;

        /// <summary>
        /// Identifies the speed used for data transmission. Possible values
        /// 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600
        /// </summary>
        private int[] _RtuBaudRate;

        /// <summary>
        /// Set or reset the use of the parity bit in Modbus transmissions.
        /// Possible values 
        /// 0 	No Parity
        /// 1 	Odd Parity
        /// 2 	Even Parity
        /// 3 	Mark Parity
        /// 4 	Space Parity
        /// </summary>
        private Parity[] _RtuParity;

        /// <summary>
        /// Identifies the number of stop bits to be used in each Modbus character frame.
        /// Possible values
        /// 0 	None
        /// 1 	One
        /// 2 	Two
        /// 3 	One and a half
        /// </summary>
        private StopBits[] _RtuStopBits;

        /// <summary>
        /// Time after which client waits to make initial connection (server).
        /// </summary>
        private int[] _RtuConnectTimeout;

        /// <summary>
        /// RTU will timeout and retry, if there is no
        /// response from RTU server device for this time after client send request.
        /// </summary>
        private int[] _RtuRequestTimeout;

        /// <summary>
        /// Number of times that the Modbus server will retry an operation.
        /// </summary>
        private int[] _RtuRetry;

        /// <summary>
        /// Scan range start value
        /// </summary>
        private byte[] _RtuScanRangeStart;

        /// <summary>
        /// Scan range end value
        /// </summary>
        private byte[] _RtuScanRangeEnd;

        /// <summary>
        /// RTU activate channel
        /// </summary>
        private bool[] _RtuActivateChannel;

        /// <summary>
        /// Available Com ports list.
        /// </summary>
        private List<string> _AvailableComPorts;

        /// <summary>
        /// Get or set RTU parameter Id 
        /// </summary>
        public Guid[] RtuParameterID { get => _RtuParameterID; set => _RtuParameterID = value; }

        /// <summary>
        /// Get or set RTU com port
        /// </summary>
        public byte[] RtuComPort { get => _RtuComPort; set => _RtuComPort = value; }

        /// <summary>
        /// Get or set RTU baudrate
        /// </summary>
        public int[] RtuBaudRate { get => _RtuBaudRate; set => _RtuBaudRate = value; }

        /// <summary>
        /// Get or set RTU parity
        /// </summary>
        public Parity[] RtuParityBit { get => _RtuParity; set => _RtuParity = value; }

        /// <summary>
        /// Get or set RTU stop bit
        /// </summary>
        public StopBits[] RtuStopBit { get => _RtuStopBits; set => _RtuStopBits = value; }

        /// <summary>
        /// Get or set RTU connect timeout.
        /// </summary>
        public int[] RtuConnectTimeout { get => _RtuConnectTimeout; set => _RtuConnectTimeout = value; }

        /// <summary>
        /// Get or set RTU request timeout.
        /// </summary>
        public int[] RtuRequestTimeout { get => _RtuRequestTimeout; set => _RtuRequestTimeout = value; }

        /// <summary>
        /// Get or set RTU retry.
        /// </summary>
        public int[] RtuRetry { get => _RtuRetry; set => _RtuRetry = value; }

        /// <summary>
        /// Get or set RTU scan start range.
        /// </summary>
        public byte[] RtuScanRangeStart { get => _RtuScanRangeStart; set => _RtuScanRangeStart = value; }

        /// <summary>
        /// Get or set RTU scan end range.
        /// </summary>
        public byte[] RtuScanRangeEnd { get => _RtuScanRangeEnd; set => _RtuScanRangeEnd = value; }

        /// <summary>
        /// Get or set RTU activate channel.
        /// </summary>
        public bool[] RtuActivateChannel { get => _RtuActivateChannel; set => _RtuActivateChannel = value; }

        /// <summary>
        /// Get or set available com ports.
        /// </summary>
        public List<string> AvailableComPorts { get => _AvailableComPorts; set => _AvailableComPorts = value; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RtuParameterSetConfiguration()
        {
            RtuParameterID = new Guid[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
            RtuComPort = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
            RtuBaudRate = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 9600, 9600, 9600, 9600, 9600 };
            RtuParityBit = new Parity[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { Parity.None, Parity.None, Parity.None, Parity.None, Parity.None };
            RtuStopBit = new StopBits[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { StopBits.One, StopBits.One, StopBits.One, StopBits.One, StopBits.One };
            RtuConnectTimeout = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 100, 100, 100, 100, 100 };
            RtuRequestTimeout = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 100, 100, 100, 100, 100 };
            RtuRetry = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 3, 3, 3, 3, 3 };
            RtuScanRangeStart = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 0, 0, 0, 0, 0 };
            RtuScanRangeEnd = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { 247, 247, 247, 247, 247 };
            RtuActivateChannel = new bool[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED] { false, false, false, false, false };
            AvailableComPorts = new List<string>();
        }

        /// <summary>
        /// Get all available com ports list.
        /// </summary>
        private void GetComPortList()
        {
            try
            {
                // Keeps only names that begin with COM. If the port query throws, the error is
                // logged and AvailableComPorts keeps its previous value.
                AvailableComPorts = SerialPort.GetPortNames().ToList();

                AvailableComPorts = AvailableComPorts.Where(port => port.StartsWith("COM")).ToList();
            }
            catch (Exception ex)
            {
                Logger.LogError($"RtuParameterSetConfiguration::GetComPortList:, " + ex.Message);
            }
        }

        /// <summary>
        /// Set baudrate value.
        /// </summary>
        /// <param name="value">Baudrate </param>
        /// <returns>Byte value</returns>
        private BaudRate SetBaudRateValue(int value)
        {
            // Values not in the list map to Br9600. SetBaudRate catches that fallback by comparing
            // the enum description with the input value.
            switch (value)
            {
                case 1200:
                    return BaudRate.Br1200;
                case 2400:
                    return BaudRate.Br2400;
                case 4800:
                    return BaudRate.Br4800;
                case 9600:
                    return BaudRate.Br9600;
                case 19200:
                    return BaudRate.Br19200;
                case 38400:
                    return BaudRate.Br38400;
                case 57600:
                    return BaudRate.Br57600;
                case 115200:
                    return BaudRate.Br115200;
                case 230400:
                    return BaudRate.Br230400;
                case 460800:
                    return BaudRate.Br460800;
                case 921600:
                    return BaudRate.Br921600;
                default:
                    return BaudRate.Br9600;

            }
        }

        /// <summary>
        /// Set parity value.
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Byte value</returns>
        private Parity SetParityValue(byte value)
        {
            // Values outside 0 to 4 fall back to Parity.None.
            switch (value)
            {
                case 0:
                    return Parity.None;
                case 1:
                    return Parity.Odd;
                case 2:
                    return Parity.Even;
                case 3:
                    return Parity.Mark;
                case 4:
                    return Parity.Space;
                default:
                    return Parity.None;

            }
        }

        /// <summary>
        /// Set stop bits value.
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Byte value</returns>
        private StopBits SetStopBitsValue(byte value)
        {
            // Values outside 0 to 3 fall back to StopBits.One.
            switch (value)
            {
                case 0:
                    return StopBits.None;
                case 1:
                    return StopBits.One;
                case 2:
                    return StopBits.Two;
                case 3:
                    return StopBits.OnePointFive;
                default:
                    return StopBits.One; ;

            }
        }

        /// <summary>
        /// Check RTU scan start range.
        /// </summary>
        /// <param name="scanRangeArray">Scan ranges</param>
        /// <returns>True or false</returns>
        public bool CheckRTUScanStartRange(byte[] scanRangeArray)
        {
            // Same rule as the TCP start check: a start fails only when it exceeds the stored end
            // at the same channel index.
            int i = 0;
            bool isValid = true;
            scanRangeArray.ToList().ForEach(scanRange =>
            {
                if (0 <= scanRange && scanRange > _RtuScanRangeEnd[i])
                {
                    isValid = false;
                }
                i++;
            });

            return isValid;
        }

        /// <summary>
        /// Check RTU scan end range.
        /// </summary>
        /// <param name="scanRangeArray">Scan ranges</param>
        /// <returns>True or false</returns>
        public bool CheckRTUScanEndRange(byte[] scanRangeArray)
        {
            int i = 0;
            bool isValid = true;
            scanRangeArray.ToList().ForEach(scanRange =>
            {

                // Same rule as the TCP end check: an end fails if it is below the stored start of
                // its channel or above 247.
                if (0 <= scanRange && scanRange < _RtuScanRangeStart[i] || scanRange > ModbusConstants.MODBUS_MAX_ADDRESS)
                {
                    isValid = false;
                }
                i++;
            });

            return isValid;
        }

        /// <summary>
        /// Set Com port.
        /// </summary>
        /// <param name="value">Com port value</param>
        /// <returns>True or false</returns>
        public bool SetCOMPort(byte value)
        {
            bool isAvail = true;
            // The port list is read again on every call, so the check reflects the ports present
            // at that moment.
            GetComPortList();
            // With value 3 the name checked is COM3. The result only reports presence, and
            // RtuComPort is not changed here.
            string formatComPort = $"COM{value}";
            if (AvailableComPorts.Contains(formatComPort))
            {
                isAvail = true;
            }
            else
            {
                isAvail = false;
            }
            return isAvail;
        }

        /// <summary>
        /// Set baudrate.
        /// </summary>
        /// <param name="value">Baudrate</param>
        /// <returns>True or false</returns>
        public bool SetBaudRate(int[] value)
        {
            bool isValid = true;
            int i = 0;
            value.ToList().ForEach(item =>
            {
                // An unsupported rate such as 1000 falls back to Br9600, whose description 9600
                // does not equal 1000, so the rate is rejected.
                string formatBaudRate = EnumUtility.GetEnumDescription(SetBaudRateValue(item));
                if (string.IsNullOrEmpty(formatBaudRate))
                {
                    isValid = false;
                }
                int integerBaudRate = item;

                if (formatBaudRate != item.ToString())
                {
                    isValid = false;
                }
                else
                {
                    // Valid entries are written even when others in the same call fail, so a false
                    // result can still leave some channels updated. Writing into _RtuBaudRate
                    // needs that array to exist and to be at least as long as the input.
                    _RtuBaudRate[i] = integerBaudRate;
                }

                i++;
            });
            return isValid;
        }

        /// <summary>
        /// Set parity.
        /// </summary>
        /// <param name="value">Parity</param>
        /// <returns>True or false</returns>
        public bool SetParity(byte[] value)
        {
            bool isValid = true;
            int i = 0;
            value.ToList().ForEach(item =>
            {
                // Accepted values are 0 (Parity.None) to 4.
                if (4 < item)
                {
                    isValid = false;
                }
                else
                {
                    // Valid entries are stored by index even when other entries in the call fail.
                    // This needs _RtuParity to exist and to be long enough.
                    _RtuParity[i] = SetParityValue(item);
                }
                i++;
            });

            return isValid;
        }

        /// <summary>
        /// Set StopBits.
        /// </summary>
        /// <param name="value">StopBits</param>
        /// <returns>True or false</returns>
        public bool SetStopBits(byte[] value)
        {
            bool isValid = true;
            int i = 0;
            value.ToList().ForEach(item =>
            {
                // The value 0 is rejected here, so StopBits.None is never stored through this
                // method. Accepted values are 1 to 3.
                if (0 >= item || 3 < item)
                {
                    isValid = false;
                }
                else
                {
                    // Valid entries are stored by index even when other entries in the call fail.
                    // This needs _RtuStopBits to exist and to be long enough.
                    _RtuStopBits[i] = SetStopBitsValue(item);
                }
                i++;
            });

            return isValid;
        }
    }
}
