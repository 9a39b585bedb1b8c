/*
 * Code-behind for a user control whose constructor only loads its XAML layout and adds no
 * behaviour.
 */
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Parameters
{
    /// <summary>
    /// Interaction logic for VisibleParameterView.xaml
    /// </summary>
    public partial class VisibleParameterView : UserControl
    {
        public VisibleParameterView()
        {
            this.InitializeComponent();
        }
    }
}
