namespace Velledex.DeviceUI.UidRenderer.View.CommonView
{
    /// <summary>
    /// This class represents the default UID canvas view which has a grid (control container)
    /// </summary>
    public partial class ProxyCanvasView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyCanvasView" /> class
        /// </summary>
        public ProxyCanvasView()
        {
            // Builds the grid container from XAML; no code-behind state exists, so the view can be
            // recreated freely.
            InitializeComponent();
        }
    }
}
