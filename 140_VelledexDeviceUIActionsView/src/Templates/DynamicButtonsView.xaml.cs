/*
 * Backs DynamicButtonsView, a user control laid out in XAML.
 */
using System.Windows.Controls;

namespace Velledex.DeviceUI.Actions.View.Templates
{
    /// <summary>
    /// Interaction logic for DynamicButtonsView.xaml
    /// </summary>
    public partial class DynamicButtonsView : UserControl
    {
        public DynamicButtonsView()
        {
            // Loads its markup into this instance.
            InitializeComponent();
        }
    }
}
