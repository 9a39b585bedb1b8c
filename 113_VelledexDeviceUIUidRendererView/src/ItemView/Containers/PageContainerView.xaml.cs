using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Containers
{
    /// <summary>
    /// Interaction logic for PageContainerView.xaml
    /// </summary>
    public partial class PageContainerView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PageContainerView class
        /// </summary>
        public PageContainerView()
        {
            // Loads the XAML content; the control renders nothing before this call.
            this.InitializeComponent();
        }

        #endregion
    }
}
