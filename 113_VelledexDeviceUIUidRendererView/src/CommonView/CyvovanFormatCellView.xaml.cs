namespace Velledex.DeviceUI.UidRenderer.View.CommonView
{
    /// <summary>
    /// *********************************************************************************************
    /// Class provides HC/FF cell rendering by handling object creation, updates of control 
    /// data, system handling of traditional layout, and/or User increment controls.
    /// *********************************************************************************************
    /// </summary>
    public partial class CyvovanFormatCellView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CyvovanFormatCellView" /> class
        /// </summary>
        public CyvovanFormatCellView()
        {
            // All cell rendering and editing behavior comes from the XAML loaded here; this
            // constructor adds nothing beyond building that tree.
            this.InitializeComponent();
        }
    }
}
