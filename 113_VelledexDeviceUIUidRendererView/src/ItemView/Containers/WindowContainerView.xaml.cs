/*
 * Code-behind for the window container user control; its constructor only builds the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Containers
{
    /// <summary>
    /// Interaction logic for WindowContainerView.xaml
    /// </summary>
    public partial class WindowContainerView : UserControl
    {
        public WindowContainerView()
        {
            InitializeComponent();
        }


    }
}
