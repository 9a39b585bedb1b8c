/*
 * Backs ActionInformationView, a user control whose content is declared in XAML.
 */
using System.Windows.Controls;

namespace Velledex.DeviceUI.Actions.View.Templates
{
    /// <summary>
    /// Interaction logic for ActionInformationView.xaml
    /// </summary>
    public partial class ActionInformationView : UserControl
    {
        public ActionInformationView()
        {
            // Loads that XAML into this instance.
            InitializeComponent();
        }
    }
}
