/*
 * Holds the settings of one Modbus TCP channel and checks them as they are set. Timeouts, delay
 * and retry count silently ignore values outside their range. The unit id and the scan range store
 * or reject input and set the state flags TcpUnitIdState, TcpScanStartRangeState and
 * TcpScanEndRangeState, which report whether the current entry is valid. The scan range setters
 * compare start and end with each other, so the flags stay consistent whichever end is edited
 * last. Every accepted change calls OnPropertyChanged with the property's name.
 */
using System;
using System.Linq;
using ModbusConfigurationTool.Utility;
using System.Text.RegularExpressions;


namespace ModbusConfigurationTool.Model
{
    public class TCPChannel : NotifyChange
    {
        /// <summary>
        /// Validity flags start true, so a new channel reports no errors; the setters below change
        /// all of them except ValidateTcpIPAddress.
        /// </summary>
        bool _ValidateTcpIPAddress = true;
        bool _TcpScanStartRangeState = true;
        bool _TcpUnitIdState = true;
        bool _TcpScanEndRangeState = true;

        /// <summary>
        /// Optional channel name for Tcp channel
        /// </summary>
        string _TcpChannelName = string.Empty;

        /// <summary>
        /// ip Address 
        /// </summary>
        string _TcpIPAddress = string.Empty;

        /// <summary>
        /// Tcp server port, default 502
        /// </summary>
        int _TcpServerPort = 502;

        /// <summary>
        /// Connect timeout in ms
        /// </summary>
        int _TcpConnectTimeout = 100;

        /// <summary>
        /// response timeout in ms
        /// </summary>
        int _TcpRequestTimeout = 100;

        /// <summary>
        /// Number of request retry for failed request
        /// </summary>
        int _TcpRetry = 3;

        /// <summary>
        /// Delay time between two request
        /// </summary>
        int _TcpInterRequestDelay = 500;

        /// <summary>
        /// Range end for scanning device, up to 247
        /// </summary>
        int _TcpScanRangeEnd = 247;


        /// <summary>
        /// Kept as text so the setter can take raw typed input, reject it and still report the
        /// rejection through TcpUnitIdState.
        /// </summary>
        string _TcpUnitId = "1";

        private Guid _TcpChannelId;


        /// <summary>
        /// Left at 0, so a new channel scans units 0 to 247.
        /// </summary>
        int _TcpScanRangeStart;

        /// <summary>
        /// Activate/Deactivate status of channel
        /// </summary>
        bool _TcpActivateChannel;

        /// <summary>
        /// Status of tcp to rtu convert check box
        /// </summary>
        bool _TcpToRtuConverterState;

        //regular expression for Unit Id
        Regex unitIdRegex = new Regex(@"^([0-9]{0,3})$");

        /// <summary>
        /// TcpIPAddress stores any string without checking it, and this class never sets this flag;
        /// its value comes only from whoever assigns it.
        /// </summary>
        public bool ValidateTcpIPAddress
        {
            get
            {
                return _ValidateTcpIPAddress;
            }
            set
            {
                _ValidateTcpIPAddress = value;
                OnPropertyChanged("ValidateTcpIPAddress");
            }
        }

        public bool TcpScanStartRangeState
        {
            get
            {
                return _TcpScanStartRangeState;
            }
            set
            {
                _TcpScanStartRangeState = value;
                OnPropertyChanged("TcpScanStartRangeState");
            }
        }

        public bool TcpScanEndRangeState
        {
            get
            {
                return _TcpScanEndRangeState;
            }
            set
            {
                _TcpScanEndRangeState = value;
                OnPropertyChanged("TcpScanEndRangeState");
            }
        }

        /// <summary>
        /// unique channel id
        /// </summary>
        public Guid TcpChannelId
        {
            get
            {
                return _TcpChannelId;
            }
            set
            {
                _TcpChannelId = value;
                OnPropertyChanged("TcpChannelId");
            }
        }

        /// <summary>
        /// Optional channel name for Tcp channel
        /// </summary>
        public string TcpChannelName
        {
            get { return _TcpChannelName; }
            set
            {
                _TcpChannelName = value;
                OnPropertyChanged("TcpChannelName");
            }
        }

        /// <summary>
        /// ip Address 
        /// </summary>
        public string TcpIPAddress
        {
            get { return _TcpIPAddress; }
            set
            {
                _TcpIPAddress = value;
                OnPropertyChanged("TcpIPAddress");
            }
        }

        /// <summary>
        /// Unlike the timeouts, the port is stored without a range check.
        /// </summary>
        public int TcpServerPort
        {
            get { return _TcpServerPort; }
            set
            {
                _TcpServerPort = value;
                OnPropertyChanged("TcpServerPort");
            }
        }

        /// <summary>
        /// Connect timesout in ms
        /// </summary>
        public int TcpConnectTimeout
        {
            get { return _TcpConnectTimeout; }
            set
            {
                // A value outside 0 to 30000 ms, such as -1 or 40000, is dropped: the old value
                // stays and no notification is raised.
                if (value >= 0 && value <= 30000)
                {
                    _TcpConnectTimeout = value;
                    OnPropertyChanged("TcpConnectTimeout");
                }
            }
        }

        /// <summary>
        /// response timesout in ms
        /// </summary>
        public int TcpRequestTimeout
        {
            get { return _TcpRequestTimeout; }
            set
            {
                if (value >= 0 && value <= 30000)
                {
                    _TcpRequestTimeout = value;
                    OnPropertyChanged("TcpRequestTimeout");
                }
            }
        }

        public int TcpRetry
        {
            get { return _TcpRetry; }
            set
            {
                // Only 0 to 5 retries are accepted; assigning 6 keeps the previous count.
                if (value >= 0 && value <= 5)
                {
                    _TcpRetry = value;
                    OnPropertyChanged("TcpRetry");
                }
            }
        }

        public int TcpInterRequestDelay
        {
            get { return _TcpInterRequestDelay; }
            set
            {
                if (value >= 0 && value <= 30000)
                {
                    _TcpInterRequestDelay = value;
                    OnPropertyChanged("TcpInterRequestDelay");
                }
            }
        }


        /// <summary>
        /// Activate/Deactivate status of channel
        /// </summary>
        public bool TcpActivateChannel
        {
            get { return _TcpActivateChannel; }
            set
            {
                _TcpActivateChannel = value;
                OnPropertyChanged("TcpActivateChannel");
            }
        }


        /// <summary>
        /// Unit id, from 0 to 247
        /// </summary>
        public string TcpUnitId
        {
            get { return _TcpUnitId; }
            set
            {
                // The pattern allows zero to three digits, and the empty test removes the
                // zero-digit case, so Int32.Parse only ever sees 1 to 3 digits. Inputs with a
                // sign, letters or four digits, such as "12a" or "1234", go to the else branch.
                if (unitIdRegex.IsMatch(value) && !value.Equals(string.Empty))
                {
                    int unitId = Int32.Parse(value);
                    // A three-digit value can still exceed the limit: "300" matches the pattern
                    // but fails here, so the stored id stays unchanged and the state becomes
                    // false.
                    if (unitId >= 0 && unitId <= 247)
                    {
                        _TcpUnitId = value;
                        TcpUnitIdState = true;
                    }
                    else
                    {
                        TcpUnitIdState = false;
                    }
                    // Raised whether or not the value was stored.
                    OnPropertyChanged("TcpUnitId");
                }
                else
                {
                    // Empty input is the only rejected value that is actually stored; other bad
                    // input leaves the previous id in place.
                    if (value.Equals(""))
                    {
                        _TcpUnitId = value;
                        TcpUnitIdState = false;
                        OnPropertyChanged("TcpUnitId");
                    }
                    else
                    {
                        TcpUnitIdState = false;
                        OnPropertyChanged("TcpUnitId");
                    }
                }
            }
        }

        /// <summary>
        /// Normally set by the TcpUnitId setter; true means the last entered id was accepted.
        /// </summary>
        public bool TcpUnitIdState
        {
            get { return _TcpUnitIdState; }
            set
            {
                _TcpUnitIdState = value;
                OnPropertyChanged("TcpUnitIdState");
            }
        }

        /// <summary>
        /// Status of tcp to rtu convert check box
        /// </summary>
        public bool TcpToRtuConverterState
        {
            get
            {
                return _TcpToRtuConverterState;
            }
            set
            {
                _TcpToRtuConverterState = value;
                OnPropertyChanged("TcpToRtuConverterState");
            }
        }

        /// <summary>
        /// Range start for scanning device, from 0 to 247
        /// </summary>
        public int TcpScanRangeStart
        {
            get { return _TcpScanRangeStart; }
            set
            {
               
                    // The start value is stored even when it is larger than the end; only the
                    // flags mark the conflict. For example, with the end at 100, setting the start
                    // to 150 stores 150 and sets the start flag false and the end flag true.
                    if (value >=0 && value <= 247)
                    {
                        _TcpScanRangeStart = value;
                        OnPropertyChanged("TcpScanRangeStart");
                        // The side just edited is flagged, and the other side is forced back to
                        // valid, so at most one field shows an error at a time.
                        if(_TcpScanRangeStart>TcpScanRangeEnd)
                        {
                            TcpScanStartRangeState = false;
                            TcpScanEndRangeState = true;
                        }
                        else
                        {
                            TcpScanEndRangeState = true;
                            TcpScanStartRangeState = true;
                        }
  
                    }                       
            }
        }

        /// <summary>
        /// range end for scanning device, up to 247
        /// </summary>
        public int TcpScanRangeEnd
        {
            get { return _TcpScanRangeEnd; }
            set
            {
                
                   // Values outside 0 to 247 are ignored without notification, just as for the
                   // start.
                   if (value >= 0 && value <= 247)
                    {
                        _TcpScanRangeEnd = value;
                        OnPropertyChanged("TcpScanRangeEnd");
                        // Mirror of the start check: with the start at 50, setting the end to 20
                        // stores 20, flags the end false and clears the start flag.
                        if(_TcpScanRangeEnd<TcpScanRangeStart)
                        {
                            TcpScanEndRangeState = false;
                            TcpScanStartRangeState = true;
                        }
                        else
                        {
                           TcpScanEndRangeState = true;
                           TcpScanStartRangeState = true;
                        }
                    }                
            }
        }

        public TCPChannel()
        {
            // Each new channel gets a fresh identifier; the TcpChannelId setter can overwrite it.
            _TcpChannelId = System.Guid.NewGuid();
        }
    }

}
