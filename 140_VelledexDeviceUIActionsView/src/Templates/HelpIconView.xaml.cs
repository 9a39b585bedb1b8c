/*
 * Backs HelpIconView, a user control described in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.Actions.View.Templates
{
    /// <summary>
    /// Interaction logic for HelpIconView.xaml
    /// </summary>
    public partial class HelpIconView : UserControl
    {
        public HelpIconView()
        {
            // Creates its child elements from that markup.
            InitializeComponent();
        }
    }
}
