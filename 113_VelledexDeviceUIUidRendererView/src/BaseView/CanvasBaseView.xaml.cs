namespace Velledex.DeviceUI.UidRenderer.View.BaseView
{
    /// <summary>
    /// This class represents the canvas base UID view which displays the UID contents
    /// </summary>
    public partial class CanvasBaseView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CanvasBaseView" /> class
        /// </summary>
        public CanvasBaseView()
        {
            // The canvas content is defined entirely in XAML; this call must stay first in the
            // constructor.
            this.InitializeComponent();
        }
    }
}
