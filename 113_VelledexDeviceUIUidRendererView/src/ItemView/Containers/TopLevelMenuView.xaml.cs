/*
 * Code-behind for the top-level menu user control; its constructor only builds the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Containers
{
    /// <summary>
    /// Interaction logic for TopLevelMenuView.xaml
    /// </summary>
    public partial class TopLevelMenuView : UserControl
    {
        public TopLevelMenuView()
        {
            InitializeComponent();
        }
    }
}
