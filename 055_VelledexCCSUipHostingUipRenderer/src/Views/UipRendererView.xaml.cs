/*
 * WPF user control code-behind for the renderer view; construction just loads its XAML layout.
 */
namespace Velledex.CCS.UipHosting.UipRenderer.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UipRendererView.xaml
    /// </summary>
    public partial class UipRendererView : UserControl
    {
        public UipRendererView()
        {
            InitializeComponent();
        }

    }
}
