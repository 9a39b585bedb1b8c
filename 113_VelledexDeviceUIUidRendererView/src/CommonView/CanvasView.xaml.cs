/*
 * Code-behind for a WPF user control whose constructor only loads the content defined in its XAML.
 */
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.CommonView
{
    /// <summary>
    ///     Interaction logic for CanvasView.xaml
    /// </summary>


    public partial class CanvasView : UserControl
    {
        #region Constructor

        public CanvasView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
