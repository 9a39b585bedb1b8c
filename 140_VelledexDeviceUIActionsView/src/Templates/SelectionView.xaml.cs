using System.Windows.Controls;

namespace Velledex.DeviceUI.Actions.View.Templates
{
    /// <summary>
    /// Interaction logic for SelectionView.xaml
    /// </summary>
    public partial class SelectionView : UserControl
    {
        public SelectionView()
        {
            // SelectionItems is null until this call builds the XAML-declared tree.
            InitializeComponent();
        }
    }
}
