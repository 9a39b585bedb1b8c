namespace Velledex.DeviceUI.UidRenderer.View.CommonView
{
    /// <summary>
    /// Interface logic for StatusView class
    /// </summary>
    public partial class StatusView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusView"/> class.
        /// </summary>
        public StatusView()
        {
            // Only the XAML tree is created here; no status logic lives in code-behind.
            InitializeComponent();
        }
    }
}
