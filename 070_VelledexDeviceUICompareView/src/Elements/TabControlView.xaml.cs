using System.Windows.Controls;

namespace Velledex.DeviceUI.Compare.View.Elements
{
    /// <summary>
    /// Interaction logic for TabControlView.xaml
    /// </summary>
    public partial class TabControlView : UserControl
    {
        #region Methods

        /// <summary>
        /// TabControlView
        /// </summary>
        public TabControlView()
        {
            // Loads the markup from TabControlView.xaml; named elements exist only after this
            // call.
            InitializeComponent();
        }
        #endregion
    }
}
