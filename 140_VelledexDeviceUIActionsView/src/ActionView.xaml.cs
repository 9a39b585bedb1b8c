/*
 * Backs ActionView, a user control defined in XAML.
 */
using System.Windows.Controls;
using Velledex.DeviceUI.Actions.Common;


namespace Velledex.DeviceUI.Actions.View
{
    /// <summary>
    /// Interaction logic for ActionView.xaml
    /// </summary>
    public partial class ActionView : UserControl
    {
        public ActionView()
        {
            // Builds the control's element tree from its XAML markup.
            InitializeComponent();
        }
    }
}
