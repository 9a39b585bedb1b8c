/*
 * WPF user control code-behind for the progress view, whose appearance is defined in its XAML
 * markup.
 */
namespace Velledex.CCS.UipHosting.UipRenderer.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UipProgressUserControlView.xaml
    /// </summary>
    public partial class UipProgressUserControlView : UserControl
    {
        public UipProgressUserControlView()
        {
            // Loads the XAML content so that named elements and bindings exist.
            InitializeComponent();
        }
    }
}
