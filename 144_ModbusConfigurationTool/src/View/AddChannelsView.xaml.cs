/*
 * Code-behind for the add-channel dialog: it loads the layout, and its cancel handler empties the
 * name and address boxes before closing the window.
 */
using System.Windows;

namespace ModbusConfigurationTool.View
{
    public partial class AddChannelsView : Window
    {
        public AddChannelsView()
        {
            InitializeComponent();
        }

        private void CancelButton_click(object sender, RoutedEventArgs e)
        {
            txtb_ChannelName.Text = string.Empty;
            txtb_IPAddress.Text = string.Empty;
            Close();
        }
    }
}
