/*
 * WPF user control code-behind for the control error view; its visuals come from its paired XAML.
 */
namespace Velledex.CCS.UipHosting.UipRenderer.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UipControlErrorView.xaml
    /// </summary>
    public partial class UipControlErrorView : UserControl
    {
        public UipControlErrorView()
        {
            // Without this call the markup is never loaded and the control renders empty.
            InitializeComponent();
        }
    }
}
