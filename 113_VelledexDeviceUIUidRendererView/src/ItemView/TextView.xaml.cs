using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView
{
    /// <summary>
    /// Interaction logic for TextView.xaml
    /// </summary>
    public partial class TextView : UserControl
    {
        /// <summary>
        /// Content and layout come entirely from the XAML.
        /// </summary>
        public TextView()
        {
            InitializeComponent();
        }
    }
}
