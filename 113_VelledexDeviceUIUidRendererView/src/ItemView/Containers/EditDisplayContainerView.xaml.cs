using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Containers
{
    /// <summary>
    /// Interaction logic for EditDisplayContainerView.xaml
    /// </summary>
    public partial class EditDisplayContainerView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the EditDisplayContainerView class
        /// </summary>
        public EditDisplayContainerView()
        {
            // Loads the XAML content; the control renders nothing before this call.
            this.InitializeComponent();
        }

        #endregion
    }
}
