namespace Velledex.DeviceUI.UidRenderer.View.CommonView
{
    /// <summary>
    /// This class represents the default UID canvas view which has a grid (control container)
    /// </summary>
    public partial class DefaultCanvasView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultCanvasView" /> class
        /// </summary>
        public DefaultCanvasView()
        {
            // InitializeComponent loads the XAML-defined grid and bindings; the view has no other
            // setup, so all layout changes belong in the markup.
            this.InitializeComponent();
        }
    }
}
