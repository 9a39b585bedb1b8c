#pragma warning disable 1591

namespace ModbusConfigurationTool.View {
    
    
    /// <summary>
    /// AddChannelsView
    /// </summary>
    public partial class AddChannelsView : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 9 "..\..\..\View\AddChannelsView.xaml"
        internal ModbusConfigurationTool.View.AddChannelsView win_MessageBoxWindow;
        
        #line default
        #line hidden
        
        
        #line 52 "..\..\..\View\AddChannelsView.xaml"
        internal System.Windows.Controls.Button btn_AddChannelNameViewClose;
        
        #line default
        #line hidden
        
        
        #line 85 "..\..\..\View\AddChannelsView.xaml"
        internal System.Windows.Controls.TextBox txtb_ChannelName;
        
        #line default
        #line hidden
        
        
        #line 93 "..\..\..\View\AddChannelsView.xaml"
        internal System.Windows.Controls.ComboBox cmb_ComPort;
        
        #line default
        #line hidden
        
        
        #line 102 "..\..\..\View\AddChannelsView.xaml"
        internal System.Windows.Controls.Button btn_RTURefresh;
        
        #line default
        #line hidden
        
        
        #line 146 "..\..\..\View\AddChannelsView.xaml"
        internal System.Windows.Controls.TextBox txtb_IPAddress;
        
        #line default
        #line hidden
        
        
        #line 181 "..\..\..\View\AddChannelsView.xaml"
        internal System.Windows.Controls.Button btn_OKRTU;
        
        #line default
        #line hidden
        
        
        #line 188 "..\..\..\View\AddChannelsView.xaml"
        internal System.Windows.Controls.Button btn_OKTCP;
        
        #line default
        #line hidden
        
        
        #line 279 "..\..\..\View\AddChannelsView.xaml"
        internal System.Windows.Controls.Button btn_OKEditComPort;
        
        #line default
        #line hidden
        
        
        #line 328 "..\..\..\View\AddChannelsView.xaml"
        internal System.Windows.Controls.Button btn_OKEditIPAddress;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ModbusConfigurationTool;component/view/addchannelsview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\View\AddChannelsView.xaml"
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
            this.win_MessageBoxWindow = ((ModbusConfigurationTool.View.AddChannelsView)(target));
            return;
            case 2:
            this.btn_AddChannelNameViewClose = ((System.Windows.Controls.Button)(target));
            
            #line 52 "..\..\..\View\AddChannelsView.xaml"
            this.btn_AddChannelNameViewClose.Click += new System.Windows.RoutedEventHandler(this.CancelButton_click);
            
            #line default
            #line hidden
            return;
            case 3:
            this.txtb_ChannelName = ((System.Windows.Controls.TextBox)(target));
            return;
            case 4:
            this.cmb_ComPort = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 5:
            this.btn_RTURefresh = ((System.Windows.Controls.Button)(target));
            return;
            case 6:
            this.txtb_IPAddress = ((System.Windows.Controls.TextBox)(target));
            return;
            case 7:
            
            #line 280 "..\..\..\View\AddChannelsView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CancelButton_click);
            
            #line default
            #line hidden
            return;
            case 8:
            this.btn_OKRTU = ((System.Windows.Controls.Button)(target));
            return;
            case 9:
            
            #line 329 "..\..\..\View\AddChannelsView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CancelButton_click);
            
            #line default
            #line hidden
            return;
            case 10:
            this.btn_OKTCP = ((System.Windows.Controls.Button)(target));
            return;
            case 11:
            
            #line 188 "..\..\..\View\AddChannelsView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CancelButton_click);
            
            #line default
            #line hidden
            return;
            case 12:
            this.btn_OKEditComPort = ((System.Windows.Controls.Button)(target));
            return;
            case 13:
            
            #line 146 "..\..\..\View\AddChannelsView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CancelButton_click);
            
            #line default
            #line hidden
            return;
            case 14:
            this.btn_OKEditIPAddress = ((System.Windows.Controls.Button)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
