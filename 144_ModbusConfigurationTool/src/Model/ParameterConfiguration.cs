/*
 * Keeps two observable lists of channel settings, one of TCPChannel and one of RTUChannel. The
 * constructor creates both lists empty, so they are never null until a caller assigns null.
 * Replacing a whole list through its property calls OnPropertyChanged with that property's name.
 * Adding or removing items goes through the collection itself and does not pass through these
 * setters.
 */
using System.Collections.ObjectModel;
using ModbusConfigurationTool.Utility;

namespace ModbusConfigurationTool.Model
{
    /// <summary>
    /// Model class for parameter configuration
    /// </summary>
    public class ParameterConfiguration : NotifyChange
    {
        private ObservableCollection<TCPChannel> _TcpChannelList;
        private ObservableCollection<RTUChannel> _RtuChannelList;

        public ObservableCollection<TCPChannel> ParameterTCPChannelList
        {
            get { return _TcpChannelList; }
            set
            {
                _TcpChannelList = value;
                OnPropertyChanged("ParameterTCPChannelList");
            }
        }

        public ObservableCollection<RTUChannel> ParameterRTUChannelList
        {
            get { return _RtuChannelList; }
            set
            {
                _RtuChannelList = value;
                OnPropertyChanged("ParameterRTUChannelList");
            }
        }

        public ParameterConfiguration()
        {
            _TcpChannelList = new ObservableCollection<TCPChannel>();
            _RtuChannelList = new ObservableCollection<RTUChannel>();
        }
    }
}
