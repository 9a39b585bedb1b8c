using System.Windows;
using System.Windows.Controls;
using Velledex.DeviceUI.UidRenderer.View.BaseView;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Containers
{
    /// <summary>
    /// Interaction logic for SubWindowView.xaml
    /// </summary>
    public partial class SubWindowView : Window
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SubWindowView class
        /// </summary>
        public SubWindowView()
        {
            // Must run first, because it creates MainDockPanel and the CanvasView child before
            // either is used.
            this.InitializeComponent();
        }

        #endregion
    }
}
