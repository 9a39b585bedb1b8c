/*
 * WPF user control code-behind; the constructor only loads the control's XAML markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class GraphView : UserControl
    {
        #region Constructors and Destructors

        public GraphView()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
