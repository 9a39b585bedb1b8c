using System.Windows.Controls;

namespace Velledex.DeviceUI.Compare.View
{
    /// <summary>
    /// Interaction logic for CompareMainView.xaml
    /// </summary>
    public partial class CompareMainView : UserControl
    {
        /// <summary>
        /// Constructor of CompareMainView.
        /// </summary>
        public CompareMainView()
        {
            // Loads the markup from CompareMainView.xaml; named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
