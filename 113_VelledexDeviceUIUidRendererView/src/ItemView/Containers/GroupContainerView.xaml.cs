using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Containers
{
    /// <summary>
    /// Interaction logic for GroupContainerView.xaml
    /// </summary>
    public partial class GroupContainerView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the GroupContainerView class
        /// </summary>
        public GroupContainerView()
        {
            // Must run first, because it creates the GrpBox field that the markup names.
            this.InitializeComponent();
        }

        #endregion
    }
}
