/*
 * Backs InputLocalRequestView, a user control whose layout lives in XAML.
 */
using System.Windows.Controls;

namespace Velledex.DeviceUI.Actions.View.Templates
{
    /// <summary>
    /// Interaction logic for InputLocalRequestView.xaml
    /// </summary>
    public partial class InputLocalRequestView : UserControl
    {
        public InputLocalRequestView()
        {
            // Loads that layout into this instance.
            InitializeComponent();
        }
    }
}
