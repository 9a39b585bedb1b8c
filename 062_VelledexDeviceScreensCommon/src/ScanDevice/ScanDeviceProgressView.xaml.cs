using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceScreens.Common.ScanDevice
{
    /// <summary>
    /// ScanDeviceProgressView control for showing progress and status
    /// for a device/module scan
    /// </summary>
    public partial class ScanDeviceProgressView : UserControl
    {
        public ScanDeviceProgressView()
        {
            // Loads the matching XAML markup, so it must run before any content is used.
            InitializeComponent();
        }
    }
}
