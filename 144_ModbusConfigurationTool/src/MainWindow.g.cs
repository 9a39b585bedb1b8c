#pragma warning disable 1591

namespace ModbusConfigurationTool {
    
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 12 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TabControl tab_MainWindow;
        
        #line default
        #line hidden
        
        
        #line 37 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.Button btn_RTUAddChannel;
        
        #line default
        #line hidden
        
        
        #line 38 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.ListBox lst_RTUChannels;
        
        #line default
        #line hidden
        
        
        #line 43 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.CheckBox chb_RTUActivateChannel;
        
        #line default
        #line hidden
        
        
        #line 45 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_RTUChannelName;
        
        #line default
        #line hidden
        
        
        #line 47 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_ComPort;
        
        #line default
        #line hidden
        
        
        #line 48 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.Button btn_RTUEditComport;
        
        #line default
        #line hidden
        
        
        #line 55 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.ComboBox cmb_BaudRate;
        
        #line default
        #line hidden
        
        
        #line 59 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.ComboBox cmb_Parity;
        
        #line default
        #line hidden
        
        
        #line 63 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.ComboBox cmb_StopBit;
        
        #line default
        #line hidden
        
        
        #line 67 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_RTUConnectTimeout;
        
        #line default
        #line hidden
        
        
        #line 69 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_RTURequestTimeout;
        
        #line default
        #line hidden
        
        
        #line 71 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_NofoRetry;
        
        #line default
        #line hidden
        
        
        #line 73 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_RTUScanRangeStart;
        
        #line default
        #line hidden
        
        
        #line 74 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_RTUScanRangeEnd;
        
        #line default
        #line hidden
        
        
        #line 78 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.Button btn_RTUCancel;
        
        #line default
        #line hidden
        
        
        #line 79 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.Button btn_RTUsave;
        
        #line default
        #line hidden
        
        
        #line 93 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.Button btn_TCPAddChannel;
        
        #line default
        #line hidden
        
        
        #line 94 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.ListBox lst_TCPChannels;
        
        #line default
        #line hidden
        
        
        #line 98 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.CheckBox chb_TCPActivateChannel;
        
        #line default
        #line hidden
        
        
        #line 100 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_TCPChannelName;
        
        #line default
        #line hidden
        
        
        #line 102 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_IPAddress;
        
        #line default
        #line hidden
        
        
        #line 103 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.Button btn_TcpEditIPAddress;
        
        #line default
        #line hidden
        
        
        #line 105 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_ServerPort;
        
        #line default
        #line hidden
        
        
        #line 108 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_InterRequestDelay;
        
        #line default
        #line hidden
        
        
        #line 112 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_TCPConnectTimeout;
        
        #line default
        #line hidden
        
        
        #line 114 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_TCPRequestTimeout;
        
        #line default
        #line hidden
        
        
        #line 116 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_TCPNofoRetry;
        
        #line default
        #line hidden
        
        
        #line 118 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_TCPScanRangeStart;
        
        #line default
        #line hidden
        
        
        #line 119 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBox txb_TCPScanRangeEnd;
        
        #line default
        #line hidden
        
        
        #line 122 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.Button btn_TCPRevert;
        
        #line default
        #line hidden
        
        
        #line 123 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.Button btn_TCPSave;
        
        #line default
        #line hidden
        
        
        #line 134 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton toggleBtn_ServerState;
        
        #line default
        #line hidden
        
        
        #line 136 "..\..\..\View\MainWindow.xaml"
        internal System.Windows.Controls.TextBlock txt_ServerState;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ModbusConfigurationTool;component/view/mainwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\View\MainWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.tab_MainWindow = ((System.Windows.Controls.TabControl)(target));
            return;
            case 2:
            this.btn_RTUAddChannel = ((System.Windows.Controls.Button)(target));
            return;
            case 3:
            this.lst_RTUChannels = ((System.Windows.Controls.ListBox)(target));
            return;
            case 4:
            this.chb_RTUActivateChannel = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 5:
            this.txb_RTUChannelName = ((System.Windows.Controls.TextBox)(target));
            return;
            case 6:
            this.txb_ComPort = ((System.Windows.Controls.TextBox)(target));
            return;
            case 7:
            this.btn_RTUEditComport = ((System.Windows.Controls.Button)(target));
            return;
            case 8:
            this.cmb_BaudRate = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 9:
            this.cmb_Parity = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 10:
            this.cmb_StopBit = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 11:
            this.txb_RTUConnectTimeout = ((System.Windows.Controls.TextBox)(target));
            return;
            case 12:
            this.txb_RTURequestTimeout = ((System.Windows.Controls.TextBox)(target));
            return;
            case 13:
            this.txb_NofoRetry = ((System.Windows.Controls.TextBox)(target));
            return;
            case 14:
            this.txb_RTUScanRangeStart = ((System.Windows.Controls.TextBox)(target));
            return;
            case 15:
            this.txb_RTUScanRangeEnd = ((System.Windows.Controls.TextBox)(target));
            return;
            case 16:
            this.btn_RTUCancel = ((System.Windows.Controls.Button)(target));
            return;
            case 17:
            this.btn_RTUsave = ((System.Windows.Controls.Button)(target));
            return;
            case 18:
            this.btn_TCPAddChannel = ((System.Windows.Controls.Button)(target));
            return;
            case 19:
            this.lst_TCPChannels = ((System.Windows.Controls.ListBox)(target));
            return;
            case 20:
            this.chb_TCPActivateChannel = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 21:
            this.txb_TCPChannelName = ((System.Windows.Controls.TextBox)(target));
            return;
            case 22:
            this.txb_IPAddress = ((System.Windows.Controls.TextBox)(target));
            return;
            case 23:
            this.btn_TcpEditIPAddress = ((System.Windows.Controls.Button)(target));
            return;
            case 24:
            this.txb_ServerPort = ((System.Windows.Controls.TextBox)(target));
            return;
            case 25:
            this.txb_InterRequestDelay = ((System.Windows.Controls.TextBox)(target));
            return;
            case 26:
            this.txb_TCPConnectTimeout = ((System.Windows.Controls.TextBox)(target));
            return;
            case 27:
            this.txb_TCPRequestTimeout = ((System.Windows.Controls.TextBox)(target));
            return;
            case 28:
            this.txb_TCPNofoRetry = ((System.Windows.Controls.TextBox)(target));
            return;
            case 29:
            this.txb_TCPScanRangeStart = ((System.Windows.Controls.TextBox)(target));
            return;
            case 30:
            this.txb_TCPScanRangeEnd = ((System.Windows.Controls.TextBox)(target));
            return;
            case 31:
            this.btn_TCPRevert = ((System.Windows.Controls.Button)(target));
            return;
            case 32:
            this.btn_TCPSave = ((System.Windows.Controls.Button)(target));
            return;
            case 33:
            this.toggleBtn_ServerState = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 34:
            this.txt_ServerState = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
