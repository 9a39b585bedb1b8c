/*
 * WPF user control code-behind for the action panel; it adds no logic beyond loading its XAML
 * layout.
 */
namespace Velledex.CCS.UipHosting.UipRenderer.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UipActionPanelView.xaml
    /// </summary>
    public partial class UipActionPanelView : UserControl
    {
        public UipActionPanelView()
        {
            InitializeComponent();
        }
    }
}
