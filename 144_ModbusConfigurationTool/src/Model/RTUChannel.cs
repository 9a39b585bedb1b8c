using System;
using System.IO.Ports;
using ModbusConfigurationTool.Utility;
using BaudRateValue = Velledex.Modbus.CommManager.BaudRate;

namespace ModbusConfigurationTool.Model
{
    /// <summary>
    /// One serial channel as the view edits it. Like TCPChannel, each numeric setter ignores
    /// values out of range, so the last valid value is kept.
    /// </summary>
    public class RTUChannel : NotifyChange
    {
        bool _RtuScanStartRangeState = true;
        bool _RtuScanEndRangeState = true;
        Guid _RtuChannelId;
        string _RtuChannelName = string.Empty;
        string _RtuComPort = string.Empty;
        BaudRateValue _SelectedBaudRate = BaudRateValue.Br9600;
        Parity _RtuParityBit = Parity.None;
        StopBits _RtuStopBit = StopBits.One;
        int _RtuConnectTimeout = 100;
        int _RtuRequestTimeout = 100;
        int _RtuRetry = 3;
        int _RtuScanRangeStart;
        int _RtuScanRangeEnd = 247;
        bool _RtuActivateChannel;

        public Guid RtuChannelId
        {
            get { return _RtuChannelId; }
            set
            {
                _RtuChannelId = value;
                OnPropertyChanged("RtuChannelId");
            }
        }

        public string RtuChannelName
        {
            get { return _RtuChannelName; }
            set
            {
                _RtuChannelName = value;
                OnPropertyChanged("RtuChannelName");
            }
        }

        /// <summary>
        /// The port as the view shows it, "COM&lt;n&gt;".
        /// </summary>
        public string RtuComPort
        {
            get { return _RtuComPort; }
            set
            {
                _RtuComPort = value;
                OnPropertyChanged("RtuComPort");
            }
        }

        public BaudRateValue SelectedBaudRate
        {
            get { return _SelectedBaudRate; }
            set
            {
                _SelectedBaudRate = value;
                OnPropertyChanged("SelectedBaudRate");
            }
        }

        public Parity RtuParityBit
        {
            get { return _RtuParityBit; }
            set
            {
                _RtuParityBit = value;
                OnPropertyChanged("RtuParityBit");
            }
        }

        public StopBits RtuStopBit
        {
            get { return _RtuStopBit; }
            set
            {
                _RtuStopBit = value;
                OnPropertyChanged("RtuStopBit");
            }
        }

        public int RtuConnectTimeout
        {
            get { return _RtuConnectTimeout; }
            set
            {
                if (value >= 0 && value <= 30000)
                {
                    _RtuConnectTimeout = value;
                    OnPropertyChanged("RtuConnectTimeout");
                }
            }
        }

        public int RtuRequestTimeout
        {
            get { return _RtuRequestTimeout; }
            set
            {
                if (value >= 0 && value <= 30000)
                {
                    _RtuRequestTimeout = value;
                    OnPropertyChanged("RtuRequestTimeout");
                }
            }
        }

        public int RtuRetry
        {
            get { return _RtuRetry; }
            set
            {
                if (value >= 0 && value <= 5)
                {
                    _RtuRetry = value;
                    OnPropertyChanged("RtuRetry");
                }
            }
        }

        public bool RtuScanStartRangeState
        {
            get { return _RtuScanStartRangeState; }
            set
            {
                _RtuScanStartRangeState = value;
                OnPropertyChanged("RtuScanStartRangeState");
            }
        }

        public bool RtuScanEndRangeState
        {
            get { return _RtuScanEndRangeState; }
            set
            {
                _RtuScanEndRangeState = value;
                OnPropertyChanged("RtuScanEndRangeState");
            }
        }

        /// <summary>
        /// A start outside 0 to 247 is ignored; a start above the end is stored and marked invalid.
        /// </summary>
        public int RtuScanRangeStart
        {
            get { return _RtuScanRangeStart; }
            set
            {
                if (value >= 0 && value <= 247)
                {
                    _RtuScanRangeStart = value;
                    OnPropertyChanged("RtuScanRangeStart");
                    RtuScanStartRangeState = _RtuScanRangeStart <= RtuScanRangeEnd;
                    RtuScanEndRangeState = true;
                }
            }
        }

        /// <summary>
        /// An end outside 0 to 247 is ignored; an end below the start is stored and marked invalid.
        /// </summary>
        public int RtuScanRangeEnd
        {
            get { return _RtuScanRangeEnd; }
            set
            {
                if (value >= 0 && value <= 247)
                {
                    _RtuScanRangeEnd = value;
                    OnPropertyChanged("RtuScanRangeEnd");
                    RtuScanEndRangeState = _RtuScanRangeEnd >= RtuScanRangeStart;
                    RtuScanStartRangeState = true;
                }
            }
        }

        public bool RtuActivateChannel
        {
            get { return _RtuActivateChannel; }
            set
            {
                _RtuActivateChannel = value;
                OnPropertyChanged("RtuActivateChannel");
            }
        }

        public RTUChannel()
        {
            _RtuChannelId = Guid.NewGuid();
        }
    }
}
