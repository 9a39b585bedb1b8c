/*
 * Code-behind for a user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Parameters
{
    /// <summary>
    /// Interaction logic for PasswordStringParameterView.xaml
    /// </summary>
    public partial class PasswordStringParameterView : UserControl
    {
        public PasswordStringParameterView()
        {
            this.InitializeComponent();
        }
    }
}
