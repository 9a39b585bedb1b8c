/*
 * WPF user control code-behind whose only work is loading its XAML markup through
 * InitializeComponent in the constructor.
 */
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class GraphUpdatingWaveformDataView : UserControl
    {
        #region Constructors and Destructors

        public GraphUpdatingWaveformDataView()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
