namespace Velledex.DeviceUI.UidRenderer.View.CommonView
{
    /// <summary>
    /// This class represents parameter status view which has a status image
    /// </summary>
    public partial class InvalidRangeStateView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidRangeStateView" /> class
        /// </summary>
        public InvalidRangeStateView()
        {
                // Only loads the XAML status image; which image shows is decided entirely by
                // bindings in the markup.
                InitializeComponent();
        }
    }
}
