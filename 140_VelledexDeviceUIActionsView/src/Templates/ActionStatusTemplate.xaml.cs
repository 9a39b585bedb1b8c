/*
 * Backs the ActionStatusTemplate user control, laid out entirely in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.Actions.View.Templates
{
    /// <summary>
    /// Interaction logic for ActionStatusTemplate.xaml
    /// </summary>
    public partial class ActionStatusTemplate : UserControl
    {
        public ActionStatusTemplate()
        {
            // Builds its element tree from that markup.
            InitializeComponent();
        }
    }
}
