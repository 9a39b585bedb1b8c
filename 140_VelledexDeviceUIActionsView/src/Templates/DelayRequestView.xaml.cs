using System.Windows.Controls;

namespace Velledex.DeviceUI.Actions.View.Templates
{
    /// <summary>
    /// Interaction logic for DelayRequestView.xaml
    /// </summary>
    public partial class DelayRequestView : UserControl
    {
        public DelayRequestView()
        {
            // DelayRequestStackPanel is null until this call builds the XAML tree.
            InitializeComponent();
        }
    }
}
