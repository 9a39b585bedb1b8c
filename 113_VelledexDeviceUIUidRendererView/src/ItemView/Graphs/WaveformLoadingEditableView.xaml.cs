/*
 * WPF user control code-behind whose constructor only loads the control's XAML markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class WaveformLoadingEditableView : UserControl
    {
        #region Constructors and Destructors

        public WaveformLoadingEditableView()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
