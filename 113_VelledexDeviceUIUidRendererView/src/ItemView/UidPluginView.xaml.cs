using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView
{
    /// <summary>
    /// Interaction logic for UidPluginView.xaml
    /// </summary>
    public partial class UidPluginView : UserControl
    {
        /// <summary>
        /// Content and layout come entirely from the XAML.
        /// </summary>
        public UidPluginView()
        {
            InitializeComponent();
        }
    }
}
