using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Containers
{
    /// <summary>
    /// Interaction logic for DialogContainerView.xaml
    /// </summary>
    public partial class DialogContainerView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the DialogContainerView class
        /// </summary>
        public DialogContainerView()
        {
            // Loads the XAML content; the control renders nothing before this call.
            this.InitializeComponent();
        }

        #endregion
    }
}
