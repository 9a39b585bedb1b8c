/*
 * Backs a WPF window that edits serial (RTU) and TCP channel settings and starts or stops a
 * Windows service. The constructor reads the service state once and then polls it every second. It
 * also lists the COM ports and loads the encrypted XML configuration into editable channel lists.
 * Edits land on the channels in ParameterConfiguration. A save copies every listed channel into
 * ModbusConfiguration, matched by channel id, and rewrites the file; a revert copies stored values
 * back. Switching the selection, starting an add or closing first compares the selection with its
 * stored copy and offers to save. The closing command ends the process through Dispose.
 */
using Velledex.Modbus.Common.Logger;
using Velledex.Modbus.Configuration;
using Velledex.Modbus.Common.Utils;
using ModbusConfigurationTool.Model;
using ModbusConfigurationTool.Utility;
using ModbusConfigurationTool.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ServiceProcess;
using System.IO.Ports;
using System.IO;
using BaudRateValue = Velledex.Modbus.CommManager.BaudRate;

namespace ModbusConfigurationTool.ViewModel
{
    /// <summary>
    /// Holds two parallel models. ParameterConfiguration's channel lists are what the window edits;
    /// ModbusConfiguration's lists are what was last loaded or saved. A listed channel and its
    /// stored copy are paired only by channel id, and a listed channel with no stored copy counts
    /// as added but unsaved. Most handlers reassign the shared RTUChannelData or TCPChannelData
    /// while looking up that pair. Those properties therefore hold the result of the latest lookup,
    /// not a fixed channel.
    /// </summary>
    public class ModbusConfigurationToolVM : NotifyChange
    {
        #region Variables
        /// <summary>
        /// Handle to the monitored service, or null when no installed service has the name in
        /// _ServiceName. The start/stop handler looks it up again before use, so a service
        /// installed after the window opened is still found.
        /// </summary>
        private ServiceController _Server;
        /// <summary>
        /// Polling timer for the service state. No SynchronizingObject is set, so
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, and CheckServerStatus sets
        /// the status properties from that thread.
        /// </summary>
        private Timer _Timer;
        private string _SelectedTab = "Modbus RTU";
        /// <summary>
        /// Matched exactly against ServiceController.ServiceName in the constructor, in the
        /// start/stop handler and on each status poll.
        /// </summary>
        private string _ServiceName = "ModbusFDICommunicationServer";
        /// <summary>
        /// Editable channel lists shown in the window. LoadConfiguration fills them from the stored
        /// model. New channels are added here first and reach the stored model only through a save.
        /// </summary>
        private ParameterConfiguration _ParameterConfiguration;
        /// <summary>
        /// Model that SaveConfig encrypts and writes to disk. Its channel lists are changed by the
        /// load, save and delete paths and cleared in Dispose. Comparing their counts with the
        /// editable lists is how the add and close handlers detect an added channel that is not yet
        /// saved.
        /// </summary>
        private ModbusConfiguration _ModbusConfiguration;
        /// <summary>
        /// Modal dialog shared by the add and edit flows. Each flow creates a new instance with
        /// this view model as DataContext. The OK and save-edit handlers close whichever instance
        /// was opened last.
        /// </summary>
        private AddChannelsView _AddChannelsView;
        private TCPChannel _SelectedTCPChannel;
        /// <summary>
        /// Same role as _RTUChannelData, for TCP. OnTCPToRTUConverterClick also uses it as a null
        /// guard.
        /// </summary>
        private ModbusTCPChannel _TCPChannelData;
        private RTUChannel _SelectedRTUChannel;
        /// <summary>
        /// Scratch reference to the stored RTU channel found by the latest id lookup. The modify
        /// check and revert paths can instead set it to null or to a fresh default instance, and
        /// nearly every RTU handler overwrites it.
        /// </summary>
        private ModbusRTUChannel _RTUChannelData;
        private List<string> _AvailableComPorts;
        private string _SelectedComPort;
        private bool _EditComPortView;
        private string _ServerStatus;
        private bool _EditIPAddressView;
        private string _SetIPAddress;
        private string _ChannelName = string.Empty;
        private bool _ValidateIPAddress = true;
        /// <summary>
        /// Set to true when saving from the close prompt. While it is true, both save handlers skip
        /// their success message box.
        /// </summary>
        private bool _WindowCloseState;
        private bool _RtuAddButtonState = true;
        private bool _TcpAddButtonState = true;
        /// <summary>
        /// Forces the next RTU save to run even when the modify check finds no difference. It is
        /// set after a channel is added and before a forced save, and cleared at the end of each
        /// save.
        /// </summary>
        private bool _RtuSaveBtnState;
        private bool _TcpSaveBtnState;
        /// <summary>
        /// While false, the RTU modify check skips the default-value comparison for a channel that
        /// has no stored copy. The delete handler clears it around the reselection so the deleted
        /// channel is not reported as modified.
        /// </summary>
        private bool _RtuDefaultState = true;
        private bool _TcpDefaultState = true;
        private RelayCommand _TCPToRTUConverterCmd;
        private bool _IsProgressEnable;
        private bool _ToggleButtonCheck;
        private string _ellipseFill;
        private RelayCommand _WindowClosingCmd;
        private RelayCommand _RTUActivateChannelCmd;
        private RelayCommand _UpdateComportCmd;
        private RelayCommand _EditComportCmd;
        private RelayCommand _SaveEditComportCmd;
        private RelayCommand _RTUAddChannelCmd;
        private RelayCommand _RTUAddChannelOKCmd;
        private RelayCommand _RTUDeleteChannelCmd;
        private RelayCommand _RTURevertCmd;
        private RelayCommand _RTUSaveCmd;
        private RelayCommand _TCPActivateChannelCmd;
        private RelayCommand _EditIPAddressCmd;
        private RelayCommand _SaveEditIPAddressCmd;
        private RelayCommand _TCPAddChannel;
        private RelayCommand _TCPAddChannelOKCmd;
        private RelayCommand _TCPDeleteChannelCmd;
        private RelayCommand _TCPRevertCmd;
        private RelayCommand _TCPSaveCmd;
        private RelayCommand _ServerStateCommand;

        private Regex partialIpAddressRegex = new Regex(@"^(?:[0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])(?:\.(?:[0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])?){0,3}$");
        private Regex ipAddressRegex = new Regex(@"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");
        /// <summary>
        /// Names are 1 to 51 characters long: one character from the first bracket class, then up
        /// to 50 from the second, which also allows digits and spaces. "CH 1" matches; "1CH" and
        /// names starting with a space do not.
        /// </summary>
        private Regex channelNameRegex = new Regex("^([a-z|A-Z][a-z|A-Z|0-9 ]{0,50}$)");
         #endregion

        /// <summary>
        /// Order matters here. _Timer must exist before MonitoringServiceStatus configures it, and
        /// LoadConfiguration adds into _ParameterConfiguration's lists, so that object is created
        /// first. The placeholder selections are non-null, so the first selections set by
        /// LoadConfiguration go through the setters' modify checks against these placeholders.
        /// </summary>
        public ModbusConfigurationToolVM()
        {
            _ParameterConfiguration = new ParameterConfiguration();
            _ModbusConfiguration = new ModbusConfiguration();
            _SelectedRTUChannel = new RTUChannel();
            _RTUChannelData = new ModbusRTUChannel();
            _SelectedTCPChannel = new TCPChannel();            
            _TCPChannelData = new ModbusTCPChannel();
            AvailableComPorts = new List<string>();
            // A missing service leaves _Server null. Nothing here throws for that; the status is
            // shown as None.
            _Server = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == _ServiceName);
            // Called directly, with null arguments, so ServerStatus, ToggleCheck and EllipseFill
            // hold values before the first timer tick one second later.
            CheckServerStatus(null,null);
            _Timer = new Timer();
            MonitoringServiceStatus();
            GetComPortList();
            LoadConfiguration();
        }
        #region get set
        public string SelectedTab
        {
            get { return _SelectedTab; }
            set
            {
                _SelectedTab = value;
                OnPropertyChanged("SelectedTab");
            }
        }
        public bool RtuAddButtonState
        {
            get { return _RtuAddButtonState; }
            set
            {
                _RtuAddButtonState = value;
                OnPropertyChanged("RtuAddButtonState");
            }
        }
        public bool TcpAddButtonState
        {
            get { return _TcpAddButtonState; }
            set
            {
                _TcpAddButtonState = value;
                OnPropertyChanged("TcpAddButtonState");
            }
        }
        public bool WindowCloseState
        {
            get { return _WindowCloseState; }
            set
            {
                _WindowCloseState = value;
                OnPropertyChanged("WindowCloseState");
            }
        }
        public bool RtuSaveBtnState
        {
            get { return _RtuSaveBtnState; }
            set
            {
                _RtuSaveBtnState = value;
                OnPropertyChanged("RtuSaveBtnState");
            }
        }
        public bool TcpSaveBtnState
        {
            get { return _TcpSaveBtnState; }
            set
            {
                _TcpSaveBtnState = value;
                OnPropertyChanged("TcpSaveBtnState");
            }
        }

        public bool RtuDefaultState
        {
            get { return _RtuDefaultState; }
            set
            {
                _RtuDefaultState = value;
                OnPropertyChanged("RtuDefaultState");
            }
        }
        public bool TcpDefaultState
        {
            get { return _TcpDefaultState; }
            set
            {
                _TcpDefaultState = value;
                OnPropertyChanged("TcpDefaultState");
            }
        }
        /// <summary>
        /// A value that is neither empty nor a valid name is ignored: the field keeps its old value
        /// and no change is raised. An empty name is accepted and is later replaced by a generated
        /// "CHn" name. The value must not be null, because Regex.IsMatch throws
        /// ArgumentNullException on null.
        /// </summary>
        public string ChannelName
        {
            get { return _ChannelName; }
            set
            {
                if (channelNameRegex.IsMatch(value) || value == "")
                {
                    _ChannelName = value;
                    OnPropertyChanged("ChannelName");
                }
            }
        }

        public bool EditIPAddressView
        {
            get { return _EditIPAddressView; }
            set
            {
                _EditIPAddressView = value;
                OnPropertyChanged("EditIPAddressView");
            }
        }
        public bool ValidateIPAddress
        {
            get { return _ValidateIPAddress; }
            set
            {
                _ValidateIPAddress = value;
                OnPropertyChanged("ValidateIPAddress");
            }
        }
        public string SetIPAddress
        {
            get { return _SetIPAddress; }
            set
            {
                if (partialIpAddressRegex.IsMatch(value))
                {
                    ValidateIPAddress = false;
                    if (ipAddressRegex.IsMatch(value))
                    {
                        ValidateIPAddress = true;
                    }
                    _SetIPAddress = value;
                    OnPropertyChanged("SetIPAddress");
                    return;
                }
                if (value == "")
                {
                    ValidateIPAddress = true;//for backspace,delete and other character
                    _SetIPAddress = value;
                    OnPropertyChanged("SetIPAddress");
                }
            }
        }

        public RelayCommand TCPToRTUConverterCmd
        {
            get
            {
                if (_TCPToRTUConverterCmd == null)
                {
                    _TCPToRTUConverterCmd = new RelayCommand(param => OnTCPToRTUConverterClick(param), null);
                }
                return _TCPToRTUConverterCmd;
            }
        }
        public ParameterConfiguration ParameterConfiguration
        {
            get { return _ParameterConfiguration; }
            set
            {
                _ParameterConfiguration = value;
                OnPropertyChanged("ParameterConfiguration");
            }
        }
        public ModbusConfiguration ModbusConfiguration
        {
            get { return _ModbusConfiguration; }
            set
            {
                _ModbusConfiguration = value;
                OnPropertyChanged("ModbusConfiguration");
            }
        }
        /// <summary>
        /// When a selection exists, the modify check runs on the outgoing channel before the field
        /// changes, because SetModifiedTCPData and its save or revert work through
        /// _SelectedTCPChannel. Reassigning the same channel still runs the check. A null current
        /// selection skips the check; this happens, for example, after the last channel is deleted.
        /// </summary>
        public TCPChannel SelectedTCPChannel
        {
            get { return _SelectedTCPChannel; }
            set
            {
                if (_SelectedTCPChannel == null)
                {
                    _SelectedTCPChannel = value;
                    OnPropertyChanged("SelectedTCPChannel");
                    return;
                }
                if (CheckTCPChannelModifyState())
                {
                    SetModifiedTCPData();
                }
                _SelectedTCPChannel = value;
                OnPropertyChanged("SelectedTCPChannel");
            }
        }
        public ModbusTCPChannel TCPChannelData
        {
            get { return _TCPChannelData; }
            set
            {
                _TCPChannelData = value;
                OnPropertyChanged("TCPChannelData");
            }
        }
        /// <summary>
        /// Same rule as SelectedTCPChannel, for RTU. SetModifiedRTUData must see the outgoing
        /// channel, so the prompt and any save or revert happen before the new channel is stored.
        /// </summary>
        public RTUChannel SelectedRTUChannel
        {
            get { return _SelectedRTUChannel; }
            set
            {
                if (_SelectedRTUChannel == null)
                {
                    _SelectedRTUChannel = value;
                    OnPropertyChanged("SelectedRTUChannel");
                    return;
                }
                if (CheckRTUChannelModifyState())
                {
                    SetModifiedRTUData();
                }
                _SelectedRTUChannel = value;
                OnPropertyChanged("SelectedRTUChannel");
            }
        }
        public ModbusRTUChannel RTUChannelData
        {
            get { return _RTUChannelData; }
            set
            {
                _RTUChannelData = value;
                OnPropertyChanged("RTUChannelData");
            }
        }
        public List<string> AvailableComPorts
        {
            get { return _AvailableComPorts; }
            set
            {
                _AvailableComPorts = value;
                OnPropertyChanged("AvailableComPorts");
            }
        }
        public string SelectedComPort
        {
            get { return _SelectedComPort; }
            set
            {
                _SelectedComPort = value;
                OnPropertyChanged("SelectedComPort");
            }
        }
        public bool EditComPortView
        {
            get { return _EditComPortView; }
            set
            {
                _EditComPortView = value;
                OnPropertyChanged("EditComPortView");
            }
        }
        public string ServerStatus
        {
            get { return _ServerStatus; }
            set
            {
                _ServerStatus = value;
                OnPropertyChanged("ServerStatus");
            }
        }
        public bool IsProgressEnable
        {
            get { return _IsProgressEnable; }
            set
            {
                _IsProgressEnable = value;
                OnPropertyChanged("IsProgressEnable");
            }
        }
        /// <summary>
        /// Writes are ignored unless ServerStatus is Running or Stopped, so the toggle does not
        /// change while the service is starting, stopping or missing. Code that changes both must
        /// set ServerStatus first.
        /// </summary>
        public bool ToggleCheck
        {
            get { return _ToggleButtonCheck; }
            set
            {
                if (ServerStatus == Status.Running.ToString() || ServerStatus == Status.Stopped.ToString())
                {
                    _ToggleButtonCheck = value;
                    OnPropertyChanged("ToggleCheck");
                }
            }
        }
        /// <summary>
        /// Holds a color name. It is "Green" when the service runs or a start is issued, "Yellow"
        /// when it is stopped or a stop is issued, and "Red" when the service is missing.
        /// </summary>
        public string EllipseFill
        {
            get { return _ellipseFill; }
            set
            {
                _ellipseFill = value;
                OnPropertyChanged("EllipseFill");
            }
        }        
        #endregion

        #region Commands
        public RelayCommand WindowClosingCmd
        {
            get
            {
                if (_WindowClosingCmd == null)
                {
                    _WindowClosingCmd = new RelayCommand(param => OnWindowCloseClick(), null);
                }
                return _WindowClosingCmd;
            }
        }
        public RelayCommand RTUActivateChannelCmd
        {
            get
            {
                if (_RTUActivateChannelCmd == null)
                {
                    _RTUActivateChannelCmd = new RelayCommand(param => OnRTUActivateChannelClick(param), null);
                }
                return _RTUActivateChannelCmd;
            }
        }

        public RelayCommand UpdateComportCmd
        {
            get
            {
                if (_UpdateComportCmd == null)
                {
                    _UpdateComportCmd = new RelayCommand(param => OnUpdateComportClick(), null);
                }
                return _UpdateComportCmd;
            }
        }
        public RelayCommand EditComportCmd
        {
            get
            {
                if (_EditComportCmd == null)
                {
                    _EditComportCmd = new RelayCommand(param => OnEditComPortClick(), null);
                }
                return _EditComportCmd;
            }
        }
        public RelayCommand SaveEditComportCmd
        {
            get
            {
                if (_SaveEditComportCmd == null)
                {
                    _SaveEditComportCmd = new RelayCommand(param => OnSaveEditComportClick(), null);
                }
                return _SaveEditComportCmd;
            }
        }

        public RelayCommand RTUAddChannelCmd
        {
            get
            {
                if (_RTUAddChannelCmd == null)
                {
                    _RTUAddChannelCmd = new RelayCommand(param => OnRTUAddChannelClick(), null);
                }
                return _RTUAddChannelCmd;
            }
        }
        public RelayCommand RTUAddChannelOKCmd
        {
            get
            {
                if (_RTUAddChannelOKCmd == null)
                {
                    _RTUAddChannelOKCmd = new RelayCommand(param => OnRTUAddChannelOKClick(), null);
                }
                return _RTUAddChannelOKCmd;
            }
        }
        public RelayCommand RTUDeleteChannelCmd
        {
            get
            {
                if (_RTUDeleteChannelCmd == null)
                {
                    _RTUDeleteChannelCmd = new RelayCommand(param => OnRTUDeleteChannelClick(param), null);
                }
                return _RTUDeleteChannelCmd;
            }
        }
        public RelayCommand RTURevertCmd
        {
            get
            {
                if (_RTURevertCmd == null)
                {
                    _RTURevertCmd = new RelayCommand(param => OnRTURevertClick(), null);
                }
                return _RTURevertCmd;
            }
        }
        public RelayCommand RTUSaveCmd
        {
            get
            {
                if (_RTUSaveCmd == null)
                {
                    _RTUSaveCmd = new RelayCommand(param => OnRTUSaveClick(), null);
                }
                return _RTUSaveCmd;
            }
        }

        public RelayCommand TCPActivateChannelCmd
        {
            get
            {
                if (_TCPActivateChannelCmd == null)
                {
                    _TCPActivateChannelCmd = new RelayCommand(param => OnTCPActivateChannelClick(param), null);
                }
                return _TCPActivateChannelCmd;
            }
        }
        public RelayCommand EditIPAddressCmd
        {
            get
            {
                if (_EditIPAddressCmd == null)
                {
                    _EditIPAddressCmd = new RelayCommand(param => OnEditIPAddressClick(), null);
                }
                return _EditIPAddressCmd;
            }
        }
        public RelayCommand SaveEditIPAddressCmd
        {
            get
            {
                if (_SaveEditIPAddressCmd == null)
                {
                    _SaveEditIPAddressCmd = new RelayCommand(param => OnSaveEditIPAddressClick(), null);
                }
                return _SaveEditIPAddressCmd;
            }
        }

        public RelayCommand TCPAddChannel
        {
            get
            {
                if (_TCPAddChannel == null)
                {
                    _TCPAddChannel = new RelayCommand(param => OnTCPAddChannelClick(), null);
                }
                return _TCPAddChannel;
            }
        }
        public RelayCommand TCPAddChannelOKCmd
        {
            get
            {
                if (_TCPAddChannelOKCmd == null)
                {
                    _TCPAddChannelOKCmd = new RelayCommand(param => OnTCPAddChannelOKClick(), null);
                }
                return _TCPAddChannelOKCmd;
            }
        }
        public RelayCommand TCPDeleteChannelCmd
        {
            get
            {
                if (_TCPDeleteChannelCmd == null)
                {
                    _TCPDeleteChannelCmd = new RelayCommand(param => OnTCPDeleteChannelClick(param), null);
                }
                return _TCPDeleteChannelCmd;
            }
        }
        public RelayCommand TCPRevertCmd
        {
            get
            {
                if (_TCPRevertCmd == null)
                {
                    _TCPRevertCmd = new RelayCommand(param => OnTCPRevertClick(), null);
                }
                return _TCPRevertCmd;
            }
        }
        public RelayCommand TCPSaveCmd
        {
            get
            {
                if (_TCPSaveCmd == null)
                {
                    _TCPSaveCmd = new RelayCommand(param => OnTCPSaveClick(), null);
                }
                return _TCPSaveCmd;
            }
        }

        public RelayCommand ServerStateCommand
        {
            get
            {
                if (_ServerStateCommand == null)
                {
                    _ServerStateCommand = new RelayCommand(param => OnServerStateClick(param), null);
                }
                return _ServerStateCommand;
            }
        }

        private void OnUpdateComportClick()
        {
            GetComPortList();
        }
        /// <summary>
        /// Acts only when the service is in a settled Running or Stopped state. state must be the
        /// ToggleButton, whose IsChecked already holds the state the user asked for: true starts
        /// the service and false stops it.
        /// </summary>
        private void OnServerStateClick(object state)
        {
            if (ServerStatus == Status.Running.ToString() || ServerStatus == Status.Stopped.ToString())
            {
                // Polling is paused so a tick cannot overwrite the Starting or Stopping text set
                // below while the wait is in progress. Polling resumes at the end.
                _Timer.Stop();
                ToggleButton toggleState = (ToggleButton)state;
                // Looks the service up again. If it has disappeared since the last poll, the
                // toggle is unchecked and the handler returns without issuing a command.
                _Server = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == _ServiceName);
                if (_Server==null)
                {                    
                    toggleState.IsChecked = false;
                    return;
                }
                _Server.Refresh();
                if (_Server != null)
                {
                    if (toggleState.IsChecked == true)
                    {//Service start                                    
                        try
                        {
                            ServerStatus = Status.Starting.ToString();
                            // BeginInvoke only queues the flag change on the dispatcher. If this
                            // handler runs on the dispatcher thread, the queued action runs after
                            // the handler returns, not before the wait below.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                IsProgressEnable = true;
                            }));
                            // Start is issued only from Stopped or StopPending. WaitForStatus
                            // blocks the calling thread until the service reports Running, at most
                            // 30 seconds; a service that does not start is logged as a timeout.
                            if (_Server.Status.Equals(ServiceControllerStatus.Stopped) || _Server.Status.Equals(ServiceControllerStatus.StopPending))
                            {
                                // The indicator turns green as soon as the start is issued. The
                                // next poll keeps it green or replaces it with the service's real
                                // state.
                                EllipseFill = "Green";
                                _Server.Start();
                                _Server.Refresh();
                                _Server.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));                                
                            }
                            // Queued after the wait. The progress flag is cleared only if the
                            // service reports Running when the action runs; after a 30-second
                            // timeout without Running it stays set.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (_Server.Status == ServiceControllerStatus.Running)
                                {
                                    IsProgressEnable = false;
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError("ModbusConfigurationToolVM::OnServerStateClick:, " + ex.Message);
                        }
                    }
                    else
                    {//Service stop
                        try
                        {
                            // Stop is issued only from Running; in any other state this branch
                            // does nothing. WaitForStatus blocks for up to 30 seconds for Stopped,
                            // and on timeout it throws System.ServiceProcess.TimeoutException,
                            // which the catch below logs. The queued progress reset is then
                            // skipped.
                            if (_Server.Status == ServiceControllerStatus.Running)
                            {
                                ServerStatus = Status.Stopping.ToString();
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    IsProgressEnable = true;
                                }));
                                EllipseFill = "Yellow";
                                _Server.Stop();
                                _Server.Refresh();
                                _Server.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    IsProgressEnable = false;
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError("ModbusConfigurationToolVM::OnServerStateClick:, " + ex.Message);
                        }
                    }
                    _Server.Refresh();
                }
                // Polling resumes here. Within a second the next tick replaces the Starting or
                // Stopping text with the service's real state.
                _Timer.Start();
            }            
        }
        /// <summary>
        /// Replaces AvailableComPorts with the system's serial port names. A failure is logged and
        /// shown in an error box, and the previous list stays in place.
        /// </summary>
        private void GetComPortList()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::GetComPortList(+)");
            try
            {
                AvailableComPorts = SerialPort.GetPortNames().ToList();
                // Keeps only names that start with "COM" in that exact case. Later code stores a
                // port as the number taken from the digits in this name. Each assignment raises a
                // change notification, so the list is published twice.
                AvailableComPorts = AvailableComPorts.Where(port => port.StartsWith("COM")).ToList();
            }
            catch (Exception ex)
            {
                Logger.LogError("ModbusConfigurationToolVM::GetComPortList:, " + ex.Message);
                WindowDialogService.ShowMessageBox(MessageType.Error, ex.Message, MessageBoxButton.OK, true);
            }
            finally
            {
                Logger.LogInfo("ModbusConfigurationToolVM::GetComPortList(-)");
            }
        }
        /// <summary>
        /// Returns the first run of digits in the name; "COM12" gives "12". With no digits it
        /// returns the empty string. Byte.Parse on that result throws FormatException, and a number
        /// above 255 throws OverflowException.
        /// </summary>
        private string GetComPortValue(string comPort)
        {            
           return Regex.Match(comPort, @"\d+").Value;
        }
        /// <summary>
        /// Inverse of GetComPortValue for stored port numbers: "12" becomes "COM12", which is the
        /// form that the lists and the COM port checks compare.
        /// </summary>
        private string GetComPortString(string comPort)
        {            
            return string.Format("COM{0}", comPort);
        }
        /// <summary>
        /// Encrypts and writes the whole _ModbusConfiguration, not just the changed channel, to the
        /// path from GetConfigurationPath. A null model writes nothing. Write errors are logged and
        /// shown in a box, not rethrown, so callers go on to their next step. Errors from resolving
        /// the path happen before the try and do propagate.
        /// </summary>
        private void SaveConfig()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::SaveConfiguration:(+)");
            var filePath = GetConfigurationPath();
            try
            {
                if (_ModbusConfiguration != null)
                {
                    EncryptDecryptXML.EncryptData(filePath, _ModbusConfiguration);
                    Logger.LogInfo(string.Format("ModbusConfigurationToolVM::SaveConfiguration:Number of Modbus Channel saved"));
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("ModbusConfigurationToolVM: SaveConfiguration: Encryption failed for the file at the path :" + filePath + " , " + ex.Message);
                WindowDialogService.ShowMessageBox(MessageType.Error, ex.Message, MessageBoxButton.OK, true);
            }
            finally
            {
                Logger.LogInfo("ModbusConfigurationToolVM::SaveConfiguration:(-)");
            }
        }
        /// <summary>
        /// Fills the editable lists from the stored file and converts stored forms to display
        /// forms: the port number becomes "COMn", the baud integer becomes its enum, and the Modbus
        /// address becomes a unit id string. It runs once, from the constructor, and adds to the
        /// lists without clearing them. A missing file leaves both models as the constructor
        /// created them.
        /// </summary>
        private void LoadConfiguration()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::LoadConfiguration:(+)");
            var filePath = GetConfigurationPath();
            // An empty path is only logged. File.Exists returns false for it, so nothing is
            // loaded.
            if (string.IsNullOrEmpty(filePath))
            {
                Logger.LogError("ModbusConfigurationToolVM: LoadConfiguration : filePath is null");                
            }
            if (File.Exists(filePath))
            {
                bool decrypted = false;
                try
                {
                    var config = EncryptDecryptXML.DecryptData(filePath, typeof(ModbusConfiguration));
                    decrypted = true;
                    if (config != null)
                    {
                        // If the decrypted object is not a ModbusConfiguration, the as-cast yields
                        // null and the next line throws. Because decryption already succeeded, the
                        // catch keeps the file.
                        _ModbusConfiguration = config as ModbusConfiguration;
                        if (_ModbusConfiguration.ModbusRTUChannel != null && _ModbusConfiguration.ModbusRTUChannel.Count != 0)
                        {
                            foreach (var rtu in _ModbusConfiguration.ModbusRTUChannel)
                            {
                                // Each stored channel gets a display copy with the same id, and
                                // that id later pairs the copy with its stored channel. A failure
                                // partway through leaves the channels added so far in the list.
                                _ParameterConfiguration.ParameterRTUChannelList.Add(new RTUChannel()
                                {                                  
                                    RtuChannelId = rtu.RtuChannelId,
                                    RtuActivateChannel = rtu.RtuActivateChannel,
                                    RtuChannelName = rtu.RtuChannelName,
                                    RtuComPort =GetComPortString(rtu.RtuComPort.ToString()),
                                    SelectedBaudRate = SetBaudRateValue(rtu.RtuBaudRate),
                                    RtuConnectTimeout = rtu.RtuConnectTimeout,
                                    RtuRequestTimeout = rtu.RtuRequestTimeout,
                                    RtuParityBit = rtu.RtuParityBit,
                                    RtuRetry = rtu.RtuRetry,
                                    RtuStopBit = rtu.RtuStopBit,
                                    RtuScanRangeStart = rtu.RtuScanRangeStart,
                                    RtuScanRangeEnd = rtu.RtuScanRangeEnd
                                });
                            }
                            // The first channel of each kind becomes the selection through the
                            // property setter, so the modify check first runs on the placeholder
                            // selection created in the constructor.
                            SelectedRTUChannel = _ParameterConfiguration.ParameterRTUChannelList.FirstOrDefault();
                        }
                        if (_ModbusConfiguration.ModbusTCPChannel != null && _ModbusConfiguration.ModbusTCPChannel.Count != 0)
                        {
                            foreach (var tcp in _ModbusConfiguration.ModbusTCPChannel)
                            {
                                _ParameterConfiguration.ParameterTCPChannelList.Add(new TCPChannel()
                                {
                                    TcpChannelId = tcp.TcpChannelId,
                                    TcpChannelName = tcp.TcpChannelName,                                    
                                    TcpActivateChannel = tcp.TcpActivateChannel,
                                    TcpIPAddress = tcp.TcpIPAddress,
                                    TcpServerPort = tcp.TcpServerPort,
                                    TcpConnectTimeout = tcp.TcpConnectTimeout,
                                    TcpInterRequestDelay = tcp.TcpInterRequestDelay,
                                    TcpRequestTimeout = tcp.TcpRequestTimeout,
                                    TcpRetry = tcp.TcpRetry,
                                    TcpUnitId = tcp.ModbusAddress.ToString(),
                                    TcpToRtuConverterState = tcp.TcpRtuConverter,
                                    TcpScanRangeStart = tcp.TcpScanRangeStart,
                                    TcpScanRangeEnd = tcp.TcpScanRangeEnd
                                });
                            }
                            SelectedTCPChannel = _ParameterConfiguration.ParameterTCPChannelList.FirstOrDefault();                        
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    // A file that cannot be decrypted is deleted. The next run then starts
                    // empty instead of failing again. A decrypted file is kept.
                    Logger.LogError("ModbusConfigurationToolVM: LoadConfiguration: Deserialize failed for the file at the path :" + filePath + " , " + ex.Message);
                    if (!decrypted && File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                finally
                {
                    Logger.LogInfo("ModbusConfigurationToolVM::LoadConfiguration:(-)");
                }
            }
        }

        /// <summary>
        /// Maps a stored baud integer to the enum shown in the window; 19200 gives Br19200. The
        /// reverse direction parses the enum's description with Int32.Parse, so each member's
        /// description must be that same number for a value to round-trip.
        /// </summary>
        private BaudRateValue SetBaudRateValue(int BaudRate)
        {
            switch (BaudRate)
            {
                case 1200:
                    return BaudRateValue.Br1200;
                case 2400:
                    return BaudRateValue.Br2400;
                case 4800:
                    return BaudRateValue.Br4800;
                case 9600:
                    return BaudRateValue.Br9600;
                case 19200:
                    return BaudRateValue.Br19200;
                case 38400:
                    return BaudRateValue.Br38400;
                case 57600:
                    return BaudRateValue.Br57600;
                case 115200:
                    return BaudRateValue.Br115200;
                case 230400:
                    return BaudRateValue.Br230400;
                case 460800:
                    return BaudRateValue.Br460800;
                case 921600:
                    return BaudRateValue.Br921600;
                // Any other rate falls back to Br1200. A stored 14400, for example, is shown as
                // 1200; the modify check then compares 14400 with 1200 and reports the channel as
                // modified.
                default:
                    return BaudRateValue.Br1200;
            }
        }
        /// <summary>
        /// Builds the configuration file path under the all-users application data folder and
        /// creates the folder when it is missing. Load and save can then use the returned path
        /// directly. The file name is Configuration.xml.
        /// </summary>
        private string GetConfigurationPath()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::GetConfigurationPath(+)");
            var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\Velledex\Modbus FDI Comm Server\Configuration";
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            // Directory.CreateDirectory also creates any missing parent folders. A failure here,
            // such as missing access rights, throws to the caller, outside the try blocks of
            // SaveConfig and LoadConfiguration.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                Logger.LogInfo("directory created");
            }
            Logger.LogInfo("ModbusConfigurationToolVM::GetConfigurationPath(-)");
            if (!string.IsNullOrEmpty(path))
            {
                return Path.Combine(path, "Configuration.xml");
            }
            return string.Empty;
        }
        /// <summary>
        /// Sets a one-second interval and subscribes CheckServerStatus before starting the timer.
        /// Each call adds another subscription, and Dispose removes one.
        /// </summary>
        public void MonitoringServiceStatus()
        {            
            Logger.LogInfo("ModbusConfigurationToolVM::MonitoringServiceStatus(+)");
            _Timer.Interval = 1000;
            _Timer.Elapsed += CheckServerStatus;
            _Timer.Start();
        }
        /// <summary>
        /// Looks the service up again on each call instead of using _Server, so an installed or
        /// removed service is noticed on the next tick. It also runs once from the constructor with
        /// null arguments.
        /// </summary>
        private void CheckServerStatus(object sender, ElapsedEventArgs e)
        {
            var server = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == _ServiceName);
            if (server != null)
            {
                // Matching is by name. ServiceControllerStatus.Running.ToString() gives "Running",
                // which equals Status.Running.ToString(); the pending states are matched the same
                // way.
                if (server.Status.ToString() == Status.Running.ToString())
                {
                    ServerStatus = Status.Running.ToString();
                    // ServerStatus is set before ToggleCheck because the ToggleCheck setter
                    // ignores writes unless the status is Running or Stopped. The Starting and
                    // Stopping branches leave the toggle and EllipseFill unchanged.
                    if(ToggleCheck == false)
                    {
                        ToggleCheck = true;
                    }
                    EllipseFill = "Green";
                }
                else if (server.Status.ToString() == Status.StartPending.ToString())
                {
                    ServerStatus = Status.Starting.ToString();
                }
                else if (server.Status.ToString() == Status.StopPending.ToString())
                {
                    ServerStatus = Status.Stopping.ToString();
                }
                else
                {
                    // Every other state, including Stopped, Paused and the pause and continue
                    // pending states, is shown as Stopped with a yellow indicator.
                    ServerStatus = Status.Stopped.ToString();
                    if (ToggleCheck == true)
                    {
                        ToggleCheck = false;
                    }
                    EllipseFill = "Yellow";
                }                
            }
            else
            {
                // No installed service: the status is None and the indicator is red. ToggleCheck
                // is left unchanged, and the start/stop handler ignores clicks in this state.
                ServerStatus = Status.None.ToString();
                EllipseFill = "Red";
            }
        }
        #endregion
        #region RTUFunctions
        /// <summary>
        /// Handler for the window-closing command. It prompts only when something is unsaved: a
        /// list whose count differs from the stored list, or a selected channel whose fields differ
        /// from its stored copy. Whatever the answer, and even when an exception is caught below,
        /// the finally block calls Dispose, which ends the process.
        /// </summary>
        private void OnWindowCloseClick()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::OnWindowCloseClick(+)");
            try 
            {
                // Example: two RTU channels stored and three listed means an added channel is
                // unsaved, so the prompt appears even if no field of the selection changed.
                if (this.ParameterConfiguration.ParameterRTUChannelList.Count != this.ModbusConfiguration.ModbusRTUChannel.Count ||
                   this.ParameterConfiguration.ParameterTCPChannelList.Count != this.ModbusConfiguration.ModbusTCPChannel.Count||
                   this.CheckRTUChannelModifyState() || this.CheckTCPChannelModifyState())
                {
                    this.RTUChannelData = this._ModbusConfiguration.ModbusRTUChannel
                        .Where(rtu => rtu.RtuChannelId == _SelectedRTUChannel.RtuChannelId).FirstOrDefault();
                    // When either scan range state flag of the selection is not true, its range
                    // goes back to the stored range, or to 0 through 247 if the channel has no
                    // stored copy. A save that follows then writes that range instead of the
                    // edited one.
                    if (_SelectedRTUChannel != null && (_SelectedRTUChannel?.RtuScanStartRangeState != true || _SelectedRTUChannel?.RtuScanEndRangeState != true))
                    {
                        if (this.RTUChannelData != null)
                        {
                            this.SelectedRTUChannel.RtuScanRangeStart = this.RTUChannelData.RtuScanRangeStart;
                            this.SelectedRTUChannel.RtuScanRangeEnd = this.RTUChannelData.RtuScanRangeEnd;
                        }
                        else
                        {
                            this.SelectedRTUChannel.RtuScanRangeStart = 0;
                            this.SelectedRTUChannel.RtuScanRangeEnd = 247;
                        }
                    }

                    this.TCPChannelData = this._ModbusConfiguration.ModbusTCPChannel
                        .Where(tcp => tcp.TcpChannelId == _SelectedTCPChannel.TcpChannelId).FirstOrDefault();
                    if (_SelectedTCPChannel?.TcpScanStartRangeState != true || _SelectedTCPChannel?.TcpScanEndRangeState != true)
                    {
                        if (this.TCPChannelData != null)
                        {
                            this.SelectedTCPChannel.TcpScanRangeStart = this.TCPChannelData.TcpScanRangeStart;
                            this.SelectedTCPChannel.TcpScanRangeEnd = this.TCPChannelData.TcpScanRangeEnd;
                        }
                        else
                        {
                            this.SelectedTCPChannel.TcpScanRangeStart = 0;
                            this.SelectedTCPChannel.TcpScanRangeEnd = 247;
                        }
                    }
                    // Yes sets WindowCloseState first so neither save shows its success box, then
                    // saves RTU and TCP in that order. No saves nothing, and the edits are dropped
                    // when the process exits.
                    if (WindowDialogService.ShowMessageBox(MessageType.Question, "There are some modification in the channel configuration Do you want to save?",
                        MessageBoxButton.YesNo, true) == MessageBoxResult.Yes)
                    {
                        this.WindowCloseState = true;
                        this.OnRTUSaveClick();
                        this.OnTCPSaveClick();
                    }                    
                }
            }
            catch (Exception) 
            {
                Logger.LogInfo("ModbusConfigurationToolVM::OnWindowCloseClick(-)");
            }
            finally
            {
                Dispose();
            }            
        }
        /// <summary>
        /// Fills an empty name with "CH" and the list count plus one. It runs before the new
        /// channel is added, so with two channels listed the new one becomes "CH3".
        /// </summary>
        private string GetRTUChannelName(string channelName)
        {
            if (channelName == string.Empty)
            {
                return channelName = string.Format("CH{0}", this.ParameterConfiguration.ParameterRTUChannelList.Count + 1);
            }
            return channelName;
        }
        /// <summary>
        /// OK handler of the add dialog. On a duplicate name or port it warns and leaves the dialog
        /// open; otherwise it adds the channel, selects it and closes the dialog.
        /// </summary>
        private void OnRTUAddChannelOKClick()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::OnRTUAddChannelOKClick(+)");
            // Names are compared after ToLower, so "ch1" and "CH1" count as the same name.
            if (this.ParameterConfiguration.ParameterRTUChannelList.Any(item => item.RtuChannelName.ToLower() == ChannelName.ToLower()))
            {
                WindowDialogService.ShowMessageBox(MessageType.Warning, string.Format("{0}", ChannelName + " is exists give another channel name"),
                    MessageBoxButton.OK, true);
            }
            else if (this.ParameterConfiguration.ParameterRTUChannelList.Any(item => item.RtuComPort == SelectedComPort))
            {
                WindowDialogService.ShowMessageBox(MessageType.Warning, string.Format("{0}", SelectedComPort + " is set already to the another channel"),
                   MessageBoxButton.OK, true);
            }
            else
            {
                // A new channel starts at 9600 baud, and its other settings come from the
                // RTUChannel constructor. It has no stored copy until a save, so the add and close
                // handlers treat it as unsaved.
                this.ParameterConfiguration.ParameterRTUChannelList.Add(new RTUChannel()
                {
                    RtuChannelName = GetRTUChannelName(ChannelName),
                    RtuComPort = SelectedComPort,
                    SelectedBaudRate = BaudRateValue.Br9600
                });
                // Selecting through the setter first runs the modify check on the previous
                // selection, which can prompt to save it. RtuSaveBtnState then makes the next save
                // run even if the check finds no difference.
                this.SelectedRTUChannel = _ParameterConfiguration.ParameterRTUChannelList.LastOrDefault();
                RtuSaveBtnState = true;
                Logger.LogInfo(string.Format("ModbusConfigurationToolVM::OnRTUAddChannelOKClick:" + ChannelName + " RTU channel is added "));
                ChannelName = string.Empty;
                _AddChannelsView.Close();                
            }
          Logger.LogInfo("ModbusConfigurationToolVM::OnRTUAddChannelOKClick(-)");
        }
        /// <summary>
        /// param is the checkbox's new state and must be a boxed bool. A No answer writes the
        /// opposite value, so the channel keeps its state from before the click: checking and then
        /// answering No leaves RtuActivateChannel false.
        /// </summary>
        private void OnRTUActivateChannelClick(object param)
        {            
            if ((bool)param == true)
            {
                if (WindowDialogService.ShowMessageBox(MessageType.Question, "Do you want to activate the channel?",
                       MessageBoxButton.YesNo, true) == MessageBoxResult.Yes)
                {
                    this.SelectedRTUChannel.RtuActivateChannel = true;
                }
                else
                {
                    this.SelectedRTUChannel.RtuActivateChannel = false;
                }
            }
            else
            {
                if (WindowDialogService.ShowMessageBox(MessageType.Question, "Do you want to deactivate the channel?",
                       MessageBoxButton.YesNo, true) == MessageBoxResult.Yes)
                {
                    this.SelectedRTUChannel.RtuActivateChannel = false;
                }
                else
                {
                    this.SelectedRTUChannel.RtuActivateChannel = true;
                }
            }
        }
        /// <summary>
        /// Reuses the add dialog with EditComPortView set while it is open. ShowDialog blocks until
        /// the dialog closes, and the flag is reset afterwards. The first available port is
        /// preselected, or null when no port is listed.
        /// </summary>
        private void OnEditComPortClick()
        {
            this.EditComPortView = true;
            _AddChannelsView = new AddChannelsView();
            _AddChannelsView.Owner = Application.Current.MainWindow;
            _AddChannelsView.DataContext = this;
            this.SelectedComPort = this.AvailableComPorts.FirstOrDefault();
            _AddChannelsView.ShowDialog();
            this.EditComPortView = false;
        }
        private void OnSaveEditComportClick()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::OnSaveEditComportClick(+)");
            // The check covers every listed channel, including the selected one, so choosing the
            // port it already has shows the warning and changes nothing. The dialog closes in both
            // cases. A changed port exists only in the list until the next save.
            if (this.ParameterConfiguration.ParameterRTUChannelList.Any(item => item.RtuComPort == SelectedComPort))
            {
                WindowDialogService.ShowMessageBox(MessageType.Warning, string.Format("{0}", SelectedComPort + " is set already to the another channel"),
                   MessageBoxButton.OK, true);
            }
            else 
            {   
                this.SelectedRTUChannel.RtuComPort = this.SelectedComPort;                
            }
            _AddChannelsView.Close();
            Logger.LogInfo("ModbusConfigurationToolVM::OnSaveEditComportClick(-)");
        }
        private void OnRTUAddChannelClick()
        {            
            // A list count that differs from the saved count means a channel was added but not
            // saved. The user either saves it or drops it. Dropping removes the listed channel
            // that has no stored copy.
            if (this.ParameterConfiguration.ParameterRTUChannelList.Count != this.ModbusConfiguration.ModbusRTUChannel.Count)
            {
                if(WindowDialogService.ShowMessageBox(MessageType.Question, "Do you want to save the channel?",
                        MessageBoxButton.YesNo, true) == MessageBoxResult.Yes)
                {
                    // After an add, RtuSaveBtnState is set, so this save passes its gate and
                    // stores the new channel.
                    OnRTUSaveClick();
                }
                else
                {
                    this.ParameterConfiguration.ParameterRTUChannelList.Remove(this.ParameterConfiguration.ParameterRTUChannelList
                        .FirstOrDefault(ch => !this.ModbusConfiguration.ModbusRTUChannel.Any(rtu => rtu.RtuChannelId == ch.RtuChannelId)));
                }
            }
            // The dialog opens only while four or fewer channels are listed, so the list can reach
            // five. With five listed, the add button is disabled; the delete handler enables it
            // again.
            if (this.ParameterConfiguration.ParameterRTUChannelList.Count <= 4)
            {                
                _AddChannelsView = new AddChannelsView();
                _AddChannelsView.Owner = Application.Current.MainWindow;
                _AddChannelsView.DataContext = this;
                this.SelectedComPort = this.AvailableComPorts.FirstOrDefault();
                _AddChannelsView.ShowDialog();
            }
            else 
            {
                WindowDialogService.ShowMessageBox(MessageType.Warning, "Maximum number of channels is exceeded.",
                        MessageBoxButton.OK, true);
                this.RtuAddButtonState = false;
            }                    
        }
        /// <summary>
        /// Called from the SelectedRTUChannel setter while _SelectedRTUChannel is still the
        /// outgoing channel, so everything here acts on that channel. OK saves it and Cancel
        /// reverts it to its stored values or defaults. In both cases the selection moves
        /// afterwards.
        /// </summary>
        private void SetModifiedRTUData()
        {
            if (WindowDialogService.ShowMessageBox(MessageType.Question, "There are some modification in the channel configuration Do you want to save?",
                       MessageBoxButton.OKCancel, true) == MessageBoxResult.OK)
            {
                RTUChannelData = this._ModbusConfiguration.ModbusRTUChannel
                 .Where(rtu => rtu.RtuChannelId == _SelectedRTUChannel.RtuChannelId).FirstOrDefault();                
                // A scan range whose state flag is false goes back to the stored range, or to 0
                // through 247 for a channel with no stored copy, before saving.
                if (_SelectedRTUChannel.RtuScanStartRangeState == false || _SelectedRTUChannel.RtuScanEndRangeState == false) 
                {
                    if (this.RTUChannelData != null)
                    {
                        this.SelectedRTUChannel.RtuScanRangeStart = this.RTUChannelData.RtuScanRangeStart;
                        this.SelectedRTUChannel.RtuScanRangeEnd = this.RTUChannelData.RtuScanRangeEnd;
                    }
                    else
                    {
                        this.SelectedRTUChannel.RtuScanRangeStart = 0;
                        this.SelectedRTUChannel.RtuScanRangeEnd = 247;
                    }
                }

                // The flag forces OnRTUSaveClick past its gate. That save writes every listed RTU
                // channel, not just this one.
                RtuSaveBtnState = true;
                OnRTUSaveClick();
            }
            else
            {
                OnRTURevertClick();
            }
        }
        /// <summary>
        /// param is the row's channel and becomes the selection first, which can prompt about
        /// unsaved edits to the previous selection. After Yes, the stored copy (if any) and the
        /// listed channel are removed, and the file is rewritten at once without waiting for a
        /// save.
        /// </summary>
        private void OnRTUDeleteChannelClick(object param)
        {
            Logger.LogInfo("ModbusConfigurationToolVM::OnRTUDeleteChannelClick(+)");
            SelectedRTUChannel = param as RTUChannel;
            if (WindowDialogService.ShowMessageBox(MessageType.Question, "Do you want to delete the channel?",
                                   MessageBoxButton.YesNo, true) == MessageBoxResult.Yes)
            {
                RTUChannelData = this._ModbusConfiguration.ModbusRTUChannel
                    .Where(rtu => rtu.RtuChannelId == _SelectedRTUChannel.RtuChannelId).FirstOrDefault();
                if (RTUChannelData != null)
                {
                    this.ModbusConfiguration.ModbusRTUChannel.Remove(RTUChannelData);
                }                
                // With RtuDefaultState false, the reselection below runs the modify check on the
                // deleted channel. The check finds no stored copy and skips the default
                // comparison, so no save prompt appears for a channel that no longer exists. The
                // selection moves to the last remaining channel, or to null when none remain.
                RtuDefaultState = false;
                this.ParameterConfiguration.ParameterRTUChannelList.Remove(SelectedRTUChannel);
                SelectedRTUChannel = _ParameterConfiguration.ParameterRTUChannelList.LastOrDefault();
                RtuDefaultState = true;
                this.SaveConfig();
                WindowDialogService.ShowMessageBox(MessageType.Success, "Channel configuration deleted successfully.",
                        MessageBoxButton.OK, true);
                // Re-enables adding, since the list is now below the five-channel limit checked in
                // OnRTUAddChannelClick.
                RtuAddButtonState = true;
            }
            Logger.LogInfo("ModbusConfigurationToolVM::OnRTUDeleteChannelClick(-)");
        }
        /// <summary>
        /// Restores the selected channel from its stored copy when it has one, through
        /// UpdateRTUData.
        /// </summary>
        private void OnRTURevertClick()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::OnRTURevertClick(+)");
            RTUChannelData = this._ModbusConfiguration.ModbusRTUChannel
                 .Where(rtu => rtu.RtuChannelId == _SelectedRTUChannel.RtuChannelId).FirstOrDefault();
            if (RTUChannelData != null)
            {
                UpdateRTUData();
            }
            else
            {
                // For a never-saved channel, revert rebuilds defaults but keeps the name and the
                // channel's own COM port. That port must contain digits for Byte.Parse to
                // succeed.
                RTUChannelData = new ModbusRTUChannel();
                RTUChannelData.RtuChannelName = SelectedRTUChannel.RtuChannelName;
                RTUChannelData.RtuComPort = Byte.Parse(GetComPortValue(SelectedRTUChannel.RtuComPort));
                UpdateRTUData();
            }
            Logger.LogInfo("ModbusConfigurationToolVM::OnRTURevertClick(-)");
        }
        /// <summary>
        /// Copies RTUChannelData into the selected channel, converting the stored port number to
        /// "COMn" and the baud integer to its enum. RTUChannelData must already hold the wanted
        /// source, as the revert handler arranges.
        /// </summary>
        public void UpdateRTUData()
        {            
            SelectedRTUChannel.RtuActivateChannel = RTUChannelData.RtuActivateChannel;            
            SelectedRTUChannel.SelectedBaudRate = SetBaudRateValue(RTUChannelData.RtuBaudRate);
            SelectedRTUChannel.RtuComPort = this.GetComPortString(RTUChannelData.RtuComPort.ToString());
            SelectedRTUChannel.RtuConnectTimeout = RTUChannelData.RtuConnectTimeout;
            SelectedRTUChannel.RtuRequestTimeout = RTUChannelData.RtuRequestTimeout;
            SelectedRTUChannel.RtuParityBit = RTUChannelData.RtuParityBit;
            SelectedRTUChannel.RtuStopBit = RTUChannelData.RtuStopBit;
            SelectedRTUChannel.RtuScanRangeStart = RTUChannelData.RtuScanRangeStart;
            SelectedRTUChannel.RtuScanRangeEnd = RTUChannelData.RtuScanRangeEnd;
            SelectedRTUChannel.RtuRetry = RTUChannelData.RtuRetry;
        }
        /// <summary>
        /// Returns true when the selected channel differs from its stored copy, or, for a channel
        /// with no stored copy, from a default ModbusRTUChannel. As a side effect it replaces
        /// RTUChannelData with the stored copy, a default instance or null.
        /// </summary>
        public bool CheckRTUChannelModifyState()
        {
            bool isModified = false;
            // The lookup reads _SelectedRTUChannel for each stored channel, so a selection is
            // required whenever any RTU channel is stored.
            RTUChannelData = this._ModbusConfiguration.ModbusRTUChannel
                 .Where(rtu => rtu.RtuChannelId == _SelectedRTUChannel.RtuChannelId).FirstOrDefault();
            if (RTUChannelData != null)
            {
                // Values are compared in stored form where needed. A stored port 3 equals a listed
                // "COM3", and a stored baud of 9600 equals Br9600 once its description is parsed.
                if (RTUChannelData.RtuActivateChannel != SelectedRTUChannel.RtuActivateChannel ||
                   RTUChannelData.RtuBaudRate != Int32.Parse(SelectedRTUChannel.SelectedBaudRate.GetEnumDescription()) ||
                   RTUChannelData.RtuChannelName != SelectedRTUChannel.RtuChannelName ||
                   RTUChannelData.RtuParityBit != SelectedRTUChannel.RtuParityBit ||
                   RTUChannelData.RtuStopBit != SelectedRTUChannel.RtuStopBit ||
                   RTUChannelData.RtuConnectTimeout != SelectedRTUChannel.RtuConnectTimeout ||
                   GetComPortString(RTUChannelData.RtuComPort.ToString()) != SelectedRTUChannel.RtuComPort ||
                   RTUChannelData.RtuRequestTimeout != SelectedRTUChannel.RtuRequestTimeout ||
                   RTUChannelData.RtuRetry != SelectedRTUChannel.RtuRetry ||
                   RTUChannelData.RtuScanRangeStart != SelectedRTUChannel.RtuScanRangeStart ||
                   RTUChannelData.RtuScanRangeEnd != SelectedRTUChannel.RtuScanRangeEnd)
                {
                    return isModified = true;
                }
            }
            else if (RtuDefaultState == true && SelectedRTUChannel != null && ParameterConfiguration.ParameterRTUChannelList.Count > 0)
            {
                // A never-saved channel is compared with a fresh ModbusRTUChannel, leaving out the
                // name and COM port, which the add dialog set. Any other difference from those
                // defaults counts as a modification. The branch is skipped while RtuDefaultState
                // is false or the list is empty.
                RTUChannelData = new ModbusRTUChannel();
                if (RTUChannelData.RtuActivateChannel != SelectedRTUChannel.RtuActivateChannel ||
                                  RTUChannelData.RtuBaudRate != Int32.Parse(SelectedRTUChannel.SelectedBaudRate.GetEnumDescription()) ||
                        RTUChannelData.RtuParityBit != SelectedRTUChannel.RtuParityBit ||
                        RTUChannelData.RtuStopBit != SelectedRTUChannel.RtuStopBit ||
                        RTUChannelData.RtuConnectTimeout != SelectedRTUChannel.RtuConnectTimeout ||
                        RTUChannelData.RtuRequestTimeout != SelectedRTUChannel.RtuRequestTimeout ||
                        RTUChannelData.RtuRetry != SelectedRTUChannel.RtuRetry ||
                        RTUChannelData.RtuScanRangeStart != SelectedRTUChannel.RtuScanRangeStart ||
                        RTUChannelData.RtuScanRangeEnd != SelectedRTUChannel.RtuScanRangeEnd)
                {
                    return isModified = true;
                }
            }
            return isModified;
        }
        /// <summary>
        /// Saves when RtuSaveBtnState forces it or when the selection differs from its stored copy.
        /// It then brings every listed channel into the stored model, adding channels that have no
        /// stored copy and overwriting the rest, and rewrites the file.
        /// </summary>
        private void OnRTUSaveClick()
        {
            if (RtuSaveBtnState == true || CheckRTUChannelModifyState())
            {
                Logger.LogInfo("ModbusConfigurationToolVM::OnRTUSaveClick(+)");
                foreach (var item in this.ParameterConfiguration.ParameterRTUChannelList)
                {
                    RTUChannelData = this._ModbusConfiguration.ModbusRTUChannel
                        .Where(rtu => rtu.RtuChannelId == item.RtuChannelId).FirstOrDefault();
                    if (RTUChannelData == null)
                    {
                        // Stored forms: the port keeps only its number, so "COM4" becomes 4, and
                        // the baud enum becomes the integer in its description. Scan range bounds
                        // are cast to byte, so they keep their value only between 0 and 255.
                        this.ModbusConfiguration.ModbusRTUChannel.Add(new ModbusRTUChannel()
                        {
                            RtuChannelId = item.RtuChannelId,
                            RtuActivateChannel = item.RtuActivateChannel,
                            RtuChannelName = item.RtuChannelName,
                            RtuComPort = Byte.Parse(GetComPortValue(item.RtuComPort)),
                            RtuBaudRate = Int32.Parse(item.SelectedBaudRate.GetEnumDescription()),
                            RtuConnectTimeout = item.RtuConnectTimeout,
                            RtuRequestTimeout = item.RtuRequestTimeout,
                            RtuParityBit = item.RtuParityBit,
                            RtuRetry = item.RtuRetry,
                            RtuStopBit = item.RtuStopBit,
                            RtuScanRangeStart = (byte)item.RtuScanRangeStart,
                            RtuScanRangeEnd = (byte)item.RtuScanRangeEnd
                        });
                    }
                    else
                    {
                        RTUChannelData.RtuActivateChannel = item.RtuActivateChannel;
                        RTUChannelData.RtuChannelName = item.RtuChannelName;
                        RTUChannelData.RtuComPort = Byte.Parse(GetComPortValue(item.RtuComPort));
                        RTUChannelData.RtuBaudRate = Int32.Parse(item.SelectedBaudRate.GetEnumDescription());
                        RTUChannelData.RtuConnectTimeout = item.RtuConnectTimeout;
                        RTUChannelData.RtuRequestTimeout = item.RtuRequestTimeout;
                        RTUChannelData.RtuParityBit = item.RtuParityBit;
                        RTUChannelData.RtuRetry = item.RtuRetry;
                        RTUChannelData.RtuStopBit = item.RtuStopBit;
                        RTUChannelData.RtuScanRangeStart = (byte)item.RtuScanRangeStart;
                        RTUChannelData.RtuScanRangeEnd = (byte)item.RtuScanRangeEnd;
                    }
                }
                // Stored channels that are no longer listed are not touched here; the delete
                // handlers remove them from the stored model.
                SaveConfig();
                if (WindowCloseState == false)
                {
                    WindowDialogService.ShowMessageBox(MessageType.Success, "Channel configuration saved successfully.",
                        MessageBoxButton.OK, true);
                }
                // After the flag is cleared, the next save runs only when the modify check finds a
                // difference.
                RtuSaveBtnState = false;
                Logger.LogInfo("ModbusConfigurationToolVM::OnRTUSaveClick(-)");
            }            
        }
        #endregion
        #region TCPFunctions
        /// <summary>
        /// Same rule as GetRTUChannelName, for TCP. The TCP save also applies it, when the count
        /// already includes the channel, so an empty name saved with three channels listed becomes
        /// "CH4".
        /// </summary>
        private string GetTCPChannelName(string channelName)
        {
            if (channelName == string.Empty)
            {
                return channelName = string.Format("CH{0}", ParameterConfiguration.ParameterTCPChannelList.Count + 1);
            }
            return channelName;
        }
        /// <summary>
        /// OK handler for adding a TCP channel. A duplicate name (case-insensitive) or an IP
        /// address already used by a listed channel shows a warning and keeps the dialog open. A
        /// new channel gets only a name and an IP address; everything else comes from the
        /// TCPChannel constructor.
        /// </summary>
        private void OnTCPAddChannelOKClick()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::OnTCPAddChannelOKClick(+)");
            if (this.ParameterConfiguration.ParameterTCPChannelList.Any(item => item.TcpChannelName.ToLower() == ChannelName.ToLower()))
            {
                WindowDialogService.ShowMessageBox(MessageType.Warning, string.Format(ChannelName + " is exists give another channel name"),
                    MessageBoxButton.OK, true);
            }
            else if (this.ParameterConfiguration.ParameterTCPChannelList.Any(item => item.TcpIPAddress == SetIPAddress))
            {
                WindowDialogService.ShowMessageBox(MessageType.Warning, string.Format(SetIPAddress + " IP address is already set another channel"),
                   MessageBoxButton.OK, true);
            }
            else
            {
                this.ParameterConfiguration.ParameterTCPChannelList.Add(new TCPChannel()
                {
                    TcpChannelName = GetTCPChannelName(ChannelName),
                    TcpIPAddress = SetIPAddress,
                });
                this.SelectedTCPChannel = _ParameterConfiguration.ParameterTCPChannelList.LastOrDefault();
                TcpSaveBtnState = true;
                Logger.LogInfo(string.Format("ModbusConfigurationToolVM::OnTCPAddChannelOKClick:" + ChannelName + " TCP channel is added "));
                ChannelName = string.Empty;
                _AddChannelsView.Close();                
            }
            Logger.LogInfo("ModbusConfigurationToolVM::OnTCPAddChannelOKClick(+)");
        }
        /// <summary>
        /// Same confirm-or-restore logic as the RTU activate handler, applied to
        /// TcpActivateChannel.
        /// </summary>
        private void OnTCPActivateChannelClick(object param)
        {            
            if ((bool)param == true)
            {
                if (WindowDialogService.ShowMessageBox(MessageType.Question, "Do you want to activate the channel?",
                       MessageBoxButton.YesNo, true) == MessageBoxResult.Yes)
                {
                    this.SelectedTCPChannel.TcpActivateChannel = true;
                }
                else
                {
                    this.SelectedTCPChannel.TcpActivateChannel = false;
                }
            }
            else 
            {
                if (WindowDialogService.ShowMessageBox(MessageType.Question, "Do you want to deactivate the channel?",
                       MessageBoxButton.YesNo, true) == MessageBoxResult.Yes)
                {
                    this.SelectedTCPChannel.TcpActivateChannel = false;
                }
                else
                {
                    this.SelectedTCPChannel.TcpActivateChannel = true;
                }
            }            
        }
        /// <summary>
        /// Switches the TCP-to-RTU converter flag of the selected channel and sets the unit id
        /// text, which the TCP save later parses with Byte.Parse.
        /// </summary>
        private void OnTCPToRTUConverterClick(object param)
        {           
            bool? checkState = param as bool?;
            // param must be a bool; anything else yields a null bool? and the click is ignored.
            // TCPChannelData holds whatever the latest lookup produced, and the click is also
            // ignored when that lookup left it null.
            if (TCPChannelData==null || SelectedTCPChannel==null || !checkState.HasValue)
            {
                return;
            }
            if (checkState == true)
            {
                SelectedTCPChannel.TcpToRtuConverterState = true;
                // Turning the converter on copies the stored ModbusAddress of the selected
                // channel as the unit id, or "1" if the channel was never saved.
                var storedTCPChannel = this._ModbusConfiguration.ModbusTCPChannel
                    .Where(tcp => tcp.TcpChannelId == SelectedTCPChannel.TcpChannelId).FirstOrDefault();
                SelectedTCPChannel.TcpUnitId = storedTCPChannel != null ? storedTCPChannel.ModbusAddress.ToString() : "1";
            }
            else if(checkState==false)
            {                
                SelectedTCPChannel.TcpToRtuConverterState = false;
                // Turning the converter off resets the unit id to "1", whatever it was before.
                SelectedTCPChannel.TcpUnitId = "1";                
            }            
        }
        /// <summary>
        /// Edit flow for the IP address. It shares the add dialog, with EditIPAddressView set while
        /// the dialog is open. The current address passes through the SetIPAddress filter, so the
        /// box starts with it and ValidateIPAddress shows whether it is complete.
        /// </summary>
        private void OnEditIPAddressClick()
        {
            this.EditIPAddressView = true;
            _AddChannelsView = new AddChannelsView();
            _AddChannelsView.Owner = Application.Current.MainWindow;
            _AddChannelsView.DataContext = this;
            this.SetIPAddress = SelectedTCPChannel.TcpIPAddress;
            _AddChannelsView.ShowDialog();
            this.EditIPAddressView = false;
        }
        private void OnSaveEditIPAddressClick()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::OnSaveEditIPAddressClick(+)");
            // As with the COM port edit, the selected channel's own address counts as taken, so
            // saving an unchanged address warns and changes nothing. The dialog closes either way.
            if (this.ParameterConfiguration.ParameterTCPChannelList.Any(item => item.TcpIPAddress== SetIPAddress))
            {
                WindowDialogService.ShowMessageBox(MessageType.Warning, string.Format(SetIPAddress + " IP address is already set another channel"),
                   MessageBoxButton.OK, true);
            }
            else
            {
                this.SelectedTCPChannel.TcpIPAddress = this.SetIPAddress;
            }
            _AddChannelsView.Close();
            Logger.LogInfo("ModbusConfigurationToolVM::OnSaveEditIPAddressClick(-)");
        }
        /// <summary>
        /// Same flow and five-channel limit as OnRTUAddChannelClick. When the user declines to
        /// save, the channel removed is the current selection; right after an add that is the new
        /// channel, because the OK handler selects it.
        /// </summary>
        private void OnTCPAddChannelClick()
        {            
            if (this.ParameterConfiguration.ParameterTCPChannelList.Count != this.ModbusConfiguration.ModbusTCPChannel.Count)
            {
                if (WindowDialogService.ShowMessageBox(MessageType.Question, "Do you want to save the channel?",
                        MessageBoxButton.YesNo, true) == MessageBoxResult.Yes)
                {
                    OnTCPSaveClick();
                }
                else
                {
                    this.ParameterConfiguration.ParameterTCPChannelList.Remove(SelectedTCPChannel);
                }
            }
            if (this.ParameterConfiguration.ParameterTCPChannelList.Count <= 4)
            {
                _AddChannelsView = new AddChannelsView();
                _AddChannelsView.Owner = Application.Current.MainWindow;
                _AddChannelsView.DataContext = this;
                _AddChannelsView.ShowDialog();
                // Clearing SetIPAddress after the dialog closes makes the next add start with an
                // empty address.
                this.SetIPAddress = string.Empty;
            }
            else
            {
                WindowDialogService.ShowMessageBox(MessageType.Information, "Maximum number of channels is exceeded.",
                        MessageBoxButton.OK, true);
                this.TcpAddButtonState = false;
            }         
        }
        /// <summary>
        /// TCP counterpart of SetModifiedRTUData, run by the SelectedTCPChannel setter while
        /// _SelectedTCPChannel is still the outgoing channel. OK resets a flagged scan range,
        /// forces the save and writes every listed TCP channel. Cancel reverts the channel.
        /// </summary>
        private void SetModifiedTCPData()
        {
            if (WindowDialogService.ShowMessageBox(MessageType.Question, "There are some modification in the channel configuration Do you want to save?",
                       MessageBoxButton.OKCancel, true) == MessageBoxResult.OK)
            {
                this.TCPChannelData = this._ModbusConfiguration.ModbusTCPChannel
                 .Where(tcp => tcp.TcpChannelId == _SelectedTCPChannel.TcpChannelId).FirstOrDefault();
                if (_SelectedTCPChannel.TcpScanStartRangeState==false ||_SelectedTCPChannel.TcpScanEndRangeState==false) 
                {
                    if (this.TCPChannelData != null)
                    {
                        this.SelectedTCPChannel.TcpScanRangeStart = this.TCPChannelData.TcpScanRangeStart;
                        this.SelectedTCPChannel.TcpScanRangeEnd = this.TCPChannelData.TcpScanRangeEnd;
                    }
                    else
                    {
                        this.SelectedTCPChannel.TcpScanRangeStart = 0;
                        this.SelectedTCPChannel.TcpScanRangeEnd = 247;
                    }
                }

                TcpSaveBtnState = true;
                OnTCPSaveClick();
            }
            else
            {
                OnTCPRevertClick();
            }
        }
        /// <summary>
        /// Same steps as OnRTUDeleteChannelClick: select the row's channel, confirm, remove the
        /// stored copy and the listed channel, reselect the last channel and rewrite the file.
        /// </summary>
        private void OnTCPDeleteChannelClick(object param)
        {
            Logger.LogInfo("ModbusConfigurationToolVM::OnTCPDeleteChannelClick(+)");
            SelectedTCPChannel = param as TCPChannel;
            if (WindowDialogService.ShowMessageBox(MessageType.Question, "Do you want to delete the channel?",
                                   MessageBoxButton.YesNo, true) == MessageBoxResult.Yes)
            {
                TCPChannelData = this._ModbusConfiguration.ModbusTCPChannel
                    .Where(rtu => rtu.TcpChannelId == SelectedTCPChannel.TcpChannelId).FirstOrDefault();
                if (TCPChannelData != null)
                {
                    this.ModbusConfiguration.ModbusTCPChannel.Remove(TCPChannelData);
                }                
                // TcpDefaultState stays false during the reselection. The modify check on the
                // removed channel, which now has no stored copy, therefore skips the default
                // comparison and does not prompt.
                TcpDefaultState = false;
                this.ParameterConfiguration.ParameterTCPChannelList.Remove(SelectedTCPChannel);
                SelectedTCPChannel = _ParameterConfiguration.ParameterTCPChannelList.LastOrDefault();
                TcpDefaultState = true;                
                this.SaveConfig();
                WindowDialogService.ShowMessageBox(MessageType.Success, "Channel configuration deleted successfully.",
                        MessageBoxButton.OK, true);
                TcpAddButtonState = true;
            }
            Logger.LogInfo("ModbusConfigurationToolVM::OnTCPDeleteChannelClick(-)");
        }
        /// <summary>
        /// Restores the selected TCP channel from its stored copy. A never-saved channel is
        /// restored from a default ModbusTCPChannel that keeps only the current name and IP
        /// address.
        /// </summary>
        private void OnTCPRevertClick()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::OnTCPRevertClick(+)");
            TCPChannelData = this._ModbusConfiguration.ModbusTCPChannel
                .Where(rtu => rtu.TcpChannelId == _SelectedTCPChannel.TcpChannelId).FirstOrDefault();
            if (TCPChannelData != null)
            {
                UpdateTCPData();
            }
            else
            {
                TCPChannelData = new ModbusTCPChannel();
                TCPChannelData.TcpChannelName = SelectedTCPChannel.TcpChannelName;
                TCPChannelData.TcpIPAddress = SelectedTCPChannel.TcpIPAddress;
                UpdateTCPData();
            }
            Logger.LogInfo("ModbusConfigurationToolVM::OnTCPRevertClick(-)");
        }
        /// <summary>
        /// Copies TCPChannelData into the selected channel and turns the stored Modbus address into
        /// the unit id string. The caller must set TCPChannelData first.
        /// </summary>
        public void UpdateTCPData()
        {
            SelectedTCPChannel.TcpActivateChannel = TCPChannelData.TcpActivateChannel;
            SelectedTCPChannel.TcpIPAddress = TCPChannelData.TcpIPAddress;
            SelectedTCPChannel.TcpInterRequestDelay = TCPChannelData.TcpInterRequestDelay;
            SelectedTCPChannel.TcpRequestTimeout = TCPChannelData.TcpRequestTimeout;
            SelectedTCPChannel.TcpConnectTimeout = TCPChannelData.TcpConnectTimeout;
            SelectedTCPChannel.TcpRetry = TCPChannelData.TcpRetry;
            SelectedTCPChannel.TcpUnitId = TCPChannelData.ModbusAddress.ToString();
            SelectedTCPChannel.TcpToRtuConverterState = TCPChannelData.TcpRtuConverter;
            SelectedTCPChannel.TcpScanRangeStart = TCPChannelData.TcpScanRangeStart;
            SelectedTCPChannel.TcpScanRangeEnd = TCPChannelData.TcpScanRangeEnd;
        }
        /// <summary>
        /// TCP counterpart of CheckRTUChannelModifyState. It has the same side effect on
        /// TCPChannelData and the same need for a selection whenever a TCP channel is stored.
        /// </summary>
        public bool CheckTCPChannelModifyState()
        {
            bool isModified = false;
            TCPChannelData = this._ModbusConfiguration.ModbusTCPChannel
                .Where(tcp => tcp.TcpChannelId == _SelectedTCPChannel.TcpChannelId).FirstOrDefault();
            if(TCPChannelData != null)
            {
                // The unit id is compared as text. A stored ModbusAddress of 1 gives "1", so a
                // listed "01" counts as modified even though it parses to the same byte.
                if(TCPChannelData.TcpActivateChannel != SelectedTCPChannel.TcpActivateChannel ||
                    TCPChannelData.TcpConnectTimeout != SelectedTCPChannel.TcpConnectTimeout ||
                    TCPChannelData.TcpChannelName != SelectedTCPChannel.TcpChannelName ||
                    TCPChannelData.TcpInterRequestDelay != SelectedTCPChannel.TcpInterRequestDelay ||
                    TCPChannelData.TcpRequestTimeout != SelectedTCPChannel.TcpRequestTimeout ||
                    TCPChannelData.TcpIPAddress != SelectedTCPChannel.TcpIPAddress ||
                    TCPChannelData.ModbusAddress.ToString() != SelectedTCPChannel.TcpUnitId ||
                    TCPChannelData.TcpRtuConverter != SelectedTCPChannel.TcpToRtuConverterState ||
                    TCPChannelData.TcpRetry != SelectedTCPChannel.TcpRetry ||
                    TCPChannelData.TcpScanRangeStart != SelectedTCPChannel.TcpScanRangeStart ||
                    TCPChannelData.TcpScanRangeEnd != SelectedTCPChannel.TcpScanRangeEnd)
                {
                    return isModified = true;
                }
            }
            else if (TcpDefaultState == true && SelectedTCPChannel != null && _ParameterConfiguration.ParameterTCPChannelList.Count > 0)
            {
                // A never-saved channel is compared with a default ModbusTCPChannel. The name, IP
                // address and server port are left out of this comparison.
                TCPChannelData = new ModbusTCPChannel();
                if (TCPChannelData.TcpActivateChannel != SelectedTCPChannel.TcpActivateChannel ||
                   TCPChannelData.TcpConnectTimeout != SelectedTCPChannel.TcpConnectTimeout ||
                   TCPChannelData.TcpInterRequestDelay != SelectedTCPChannel.TcpInterRequestDelay ||
                   TCPChannelData.TcpRequestTimeout != SelectedTCPChannel.TcpRequestTimeout ||
                   TCPChannelData.ModbusAddress.ToString() != SelectedTCPChannel.TcpUnitId ||
                   TCPChannelData.TcpRtuConverter != SelectedTCPChannel.TcpToRtuConverterState ||
                   TCPChannelData.TcpScanRangeStart != SelectedTCPChannel.TcpScanRangeStart ||
                   TCPChannelData.TcpScanRangeEnd != SelectedTCPChannel.TcpScanRangeEnd ||
                   TCPChannelData.TcpRetry != SelectedTCPChannel.TcpRetry)
                {
                    return isModified = true;
                }
            }
            return isModified;
        }
        /// <summary>
        /// The gate and the add-or-overwrite loop work as in OnRTUSaveClick. TcpUnitId must be a
        /// decimal number from 0 to 255 for Byte.Parse. An empty channel name is replaced with a
        /// generated "CHn" before it is stored.
        /// </summary>
        private void OnTCPSaveClick()
        {
            if (TcpSaveBtnState == true || CheckTCPChannelModifyState())
            {
                Logger.LogInfo("ModbusConfigurationToolVM::OnTCPSaveClick(+)");
                foreach (var item in this.ParameterConfiguration.ParameterTCPChannelList)
                {
                    TCPChannelData = this._ModbusConfiguration.ModbusTCPChannel
                        .Where(tcp => tcp.TcpChannelId == item.TcpChannelId).FirstOrDefault();
                    if (TCPChannelData == null)
                    {
                        // Scan bounds are cast to byte as in the RTU save, so values outside 0 to
                        // 255 do not keep their value.
                        this.ModbusConfiguration.ModbusTCPChannel.Add(new ModbusTCPChannel()
                        {
                            TcpChannelId = item.TcpChannelId,
                            TcpActivateChannel = item.TcpActivateChannel,
                            TcpChannelName = GetTCPChannelName(item.TcpChannelName),
                            TcpIPAddress = item.TcpIPAddress,
                            TcpServerPort = item.TcpServerPort,
                            TcpRequestTimeout = item.TcpRequestTimeout,
                            TcpConnectTimeout = item.TcpConnectTimeout,
                            TcpInterRequestDelay = item.TcpInterRequestDelay,                            
                            TcpRetry = item.TcpRetry,
                            ModbusAddress = Byte.Parse(item.TcpUnitId),
                            TcpRtuConverter = item.TcpToRtuConverterState,
                            TcpScanRangeStart=(byte)item.TcpScanRangeStart,
                            TcpScanRangeEnd= (byte)item.TcpScanRangeEnd
                        });
                    }
                    else
                    {                                                
                        TCPChannelData.TcpActivateChannel = item.TcpActivateChannel;
                        TCPChannelData.TcpChannelName = GetTCPChannelName(item.TcpChannelName);                                            
                        TCPChannelData.TcpIPAddress = item.TcpIPAddress;
                        TCPChannelData.TcpRequestTimeout = item.TcpRequestTimeout;
                        TCPChannelData.TcpConnectTimeout = item.TcpConnectTimeout;
                        TCPChannelData.TcpInterRequestDelay = item.TcpInterRequestDelay;
                        TCPChannelData.TcpRetry = item.TcpRetry;
                        TCPChannelData.ModbusAddress = Byte.Parse(item.TcpUnitId);
                        TCPChannelData.TcpRtuConverter = item.TcpToRtuConverterState;
                        TCPChannelData.TcpScanRangeStart = (byte)item.TcpScanRangeStart;
                        TCPChannelData.TcpScanRangeEnd = (byte)item.TcpScanRangeEnd;
                    }
                }
                // Rewrites the whole file, so it also contains the RTU channels as they are
                // currently stored.
                SaveConfig();
                if (WindowCloseState == false)
                {
                    WindowDialogService.ShowMessageBox(MessageType.Success, "Channel configuration saved successfully.",
                        MessageBoxButton.OK, true);
                }
                TcpSaveBtnState = false;
                Logger.LogInfo("ModbusConfigurationToolVM::OnTCPSaveClick(-)");
            }
        }
        #endregion
        /// <summary>
        /// Unhooks the timer, drops the channel lists and models, and ends the process with exit
        /// code 0. No code after a call to Dispose runs.
        /// </summary>
        public void Dispose()
        {
            Logger.LogInfo("ModbusConfigurationToolVM::Dispose(+)");
            // Removes the subscription added in MonitoringServiceStatus and stops polling before
            // the models are cleared.
            _Timer.Elapsed -= CheckServerStatus;
            _Timer.Stop();
            if (this.ModbusConfiguration!=null || this.ParameterConfiguration != null)
            {
                _SelectedRTUChannel = null;
                _SelectedTCPChannel = null;
                this.ParameterConfiguration.ParameterRTUChannelList = null;
                this.ParameterConfiguration.ParameterTCPChannelList = null;
                this.ModbusConfiguration.ModbusRTUChannel = null;
                this.ModbusConfiguration.ModbusTCPChannel = null;
                this.ModbusConfiguration = null;
                this.ParameterConfiguration = null;
            }
            Logger.LogInfo("ModbusConfigurationToolVM::Dispose(-)");
            // Environment.Exit ends the process here, including when Dispose is called from
            // OnWindowCloseClick's finally block, so the closing sequence never returns to its
            // caller.
            Environment.Exit(0);
        }
    }
}
