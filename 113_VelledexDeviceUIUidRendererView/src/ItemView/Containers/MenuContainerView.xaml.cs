using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Containers
{
    /// <summary>
    /// Interaction logic for MenuContainerView.xaml
    /// </summary>
    public partial class MenuContainerView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the MenuContainerView class
        /// </summary>
        public MenuContainerView()
        {
            // Loads the XAML, including the menu item template whose SubmenuOpened handler this
            // class must provide.
            this.InitializeComponent();
        }

        #endregion
    }
}
