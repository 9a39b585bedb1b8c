/*
 * WPF user control code-behind; the constructor does nothing beyond loading the control's XAML
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class WaveformEditView : UserControl
    {
        #region Constructors and Destructors

        public WaveformEditView()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
