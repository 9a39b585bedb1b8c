namespace Velledex.DeviceUI.UidRenderer.View.BaseView
{
    /// <summary>
    /// This class represents group canvas view which has a grid (control container)
    /// </summary>
    public partial class GroupCanvasBaseView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupCanvasBaseView" /> class
        /// </summary>
        public GroupCanvasBaseView()
        {
            // Only loads the grid from XAML; group layout rules live in the markup.
            this.InitializeComponent();
        }
    }
}
