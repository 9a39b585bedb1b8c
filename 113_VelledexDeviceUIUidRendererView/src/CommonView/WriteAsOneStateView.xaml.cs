namespace Velledex.DeviceUI.UidRenderer.View.CommonView
{
    /// <summary>
    /// This class represents the write as one status view 
    /// </summary>
    public partial class WriteAsOneStateView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteAsOneStateView" /> class
        /// </summary>
        public WriteAsOneStateView()
        {
            // Loads the write-as-one indicator from XAML; its visibility depends only on markup
            // bindings.
            this.InitializeComponent();
        }
    }
}
